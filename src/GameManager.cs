using UnityEngine;

/// <summary>
/// Per-scene game state shared by the player and the switches through instance.
/// </summary>
public class GameManager : MonoBehaviour
{
    public bool playerCanInteract = true;
    public Transform playerPosition;
    public bool playerPressedPush;
    public int activeSwitchesInRoom;
    public bool readingDialogue;

    public static GameManager instance;

    private void Awake()
    {
        // Singleton Object, One GameManager per Scene
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}
