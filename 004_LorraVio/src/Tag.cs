/*
 * Declares an empty class in the LorraVio namespace with no members.
 */
using UnityEngine;
using GalraLin.Common;
using GalraLin.SDK;

namespace LorraVio {
    public class Tag
    {
    }
}
