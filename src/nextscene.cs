/*
 * Two plain components: BackToPreviousScene's pressed loads the scene one build index below the
 * active one, while nextscene has empty Start and Update methods.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackToPreviousScene : MonoBehaviour
{
   public void pressed()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }
}
public class nextscene : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
   
}
