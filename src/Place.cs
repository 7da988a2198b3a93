/*
 * A board cell whose value is 0 when empty or the owning player; clicking an empty cell tries to
 * place the local player's piece.
 */
using UnityEngine;

public class Place : MonoBehaviour
{
    public int value = 0;
    private GameCore gameCore;
    // Start is called before the first frame update
    void Start()
    {
        gameCore = Camera.main.GetComponent<GameCore>();
    }
    void Update()
    {

    }

    private void OnMouseDown()
    {
        if (value == 0 && !gameCore.finished)
        {
            gameCore.setPiece(this, gameCore.myId);
        }
    }
}
