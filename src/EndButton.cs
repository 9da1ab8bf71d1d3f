/*
 * Button handlers: ClickFunc loads the "Title" scene and ActiveFunc shows this object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class EndButton : MonoBehaviour
{
    public void ClickFunc()
    {
        SceneManager.LoadScene("Title");
    }

    public void ActiveFunc()
    {
        gameObject.SetActive(true);
    }
}
