using UnityEngine;
using GalraLin.Common;
using GalraLin.Dependency;
using GalraLin.SDK;

namespace LorraVio {
    public class Tag
    {
    }
}
