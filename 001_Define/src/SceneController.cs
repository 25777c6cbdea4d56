using UnityEngine;

public class SceneController : MonoBehaviour
{

    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
