/*
 * Back button handler that loads the scene named MenuScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMenu : MonoBehaviour
{
    public void BackButton() {
        SceneManager.LoadScene("MenuScene");
    }
}
