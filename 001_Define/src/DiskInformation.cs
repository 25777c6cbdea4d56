using UnityEngine;
using System.Runtime.CompilerServices;

public class DiskInformation : ISingleton<DiskInformation>
{
    public int GetFreeSpace()
    {
        int nMB = 9999999;
#if UNITY_IPHONE
        string path = Application.persistentDataPath;
        nMB = i_disk.info(path, 0);
#endif
        return nMB;
    }

    public void DebugInfo()
    {
        string path = Application.persistentDataPath;
        int availableMB = i_disk.info(path, 0);
        int freeMB = i_disk.info(path, 1);
        int totalMB = i_disk.info(path, 2);
        Debug.Log(string.Format("availableMB={0}", availableMB));
        Debug.Log(string.Format("freeMB={0}", freeMB));
        Debug.Log(string.Format("totalMB={0}", totalMB));
    }
}
