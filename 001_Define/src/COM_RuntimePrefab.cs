using UnityEngine;

// RuntimePrefabManager 가 자식에서 찾아 이름으로 복제하는 원본 표시
public class COM_RuntimePrefab : MonoBehaviour
{
}
