using UnityEngine;

/// <summary>
/// Does nothing on click yet; only finds the GameCore at start.
/// </summary>
public class Bomb : MonoBehaviour
{
    public GameCore gameCore;

    // Start is called before the first frame update
    void Start()
    {
        // Needs a main camera that carries the GameCore component.
        gameCore = Camera.main.GetComponent<GameCore>();
    }

    private void OnMouseDown()
    {

    }
}
