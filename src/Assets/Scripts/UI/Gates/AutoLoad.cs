/*
 * When marked as the bootstrap scene, schedules loading the scene at build index 1 after 0.85
 * seconds.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class AutoLoad : MonoBehaviour
{
    [SerializeField] private bool isBootStrapScene = false;

    private void Update()
    {
        if (isBootStrapScene == true)
        {
            Invoke("LoadFromBootStrap", 0.85f);
        }
    }

    public void LoadFromBootStrap() => SceneManager.LoadScene(1);
}
