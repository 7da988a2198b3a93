/*
 * Runs the tic-tac-toe board: local clicks and decoded network moves both go through setPiece,
 * which draws the piece, passes the turn, sends the move and then waits for an answer. The receive
 * thread only stores values in fields: move coordinates, ack status and bad data. Update, on the
 * main thread, acts on those fields each frame. An OK answer triggers the win check, and a FAIL
 * answer removes the last piece and hands the turn back. Once finished is set, Update does nothing
 * more.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class GameCore : MonoBehaviour
{
    public int myId;
    public GameObject X_obj;
    public GameObject O_obj;
    public List<Place> places;
    public bool finished;
    public Network network;
    public Config config;
    public GameObject panel_winner;
    public TMP_Text winner_text;
    public TMP_Text bug_Text;
    public List<Sprite> bug_images;
    public GameObject bug_image;
    public Image turn_image;

    /// <summary>
    /// Whose move it is: 1 for X, 2 for O; only the matching player can place a piece.
    /// </summary>
    public int turn = 1;
    /// <summary>
    /// Last move received from the network, written by NetworkInput on the receive thread and read
    /// by Update, where x*3+y indexes places.
    /// </summary>
    private int x;
    private int y;
    private int player;
    private string baddatastr;
    public bool newdata;
    public bool baddata;

    public bool waitForAck;
    /// <summary>
    /// -1 while no answer has arrived, 1 after OK, 0 after FAIL; Network sets it from its receive
    /// thread.
    /// </summary>
    public int ackStatus = -1;
    /// <summary>
    /// The piece and cell of the move awaiting an answer, kept so a FAIL can undo it.
    /// </summary>
    private GameObject lastPiece;
    private Place lastPlace;
    void Start()
    {
        myId = config.playerId;
    }

    void Update()
    {
        if (!finished)
        {
            if (baddata)
            {
                bug_image.GetComponent<Image>().sprite = bug_images[Random.Range(0, bug_images.Count)];
                bug_Text.text = baddatastr;
                bug_image.SetActive(true);
                finished = true;
            }

            // An unanswered move blocks incoming moves below; while ackStatus stays -1 the wait
            // simply continues into later frames.
            if (waitForAck)
            {
                if (ackStatus == 1)
                {
                    waitForAck = false;
                    int won = checkWin();
                    if (won != -1)
                    {
                        finished = true;
                        panel_winner.SetActive(true);
                        if (won == 1)
                        {
                            winner_text.text = "Player X Winner";
                        }
                        else
                        {
                            winner_text.text = "Player O Winner";
                        }
                    }
                }
                if (ackStatus == 0)
                {

                    // Undo the rejected move by removing the piece, freeing the cell and giving
                    // the turn back; after X moves, turn is 2, and this sets it back to 1.
                    Destroy(lastPiece);
                    lastPlace.value = 0;
                    setTurn(turn == 2 ? 1 : 2);
                    waitForAck = false;
                }
            }

            if (newdata && !waitForAck)
            {
                // Drop coordinates outside the 3x3 grid or past the end of places; for example
                // x=1, y=2 maps to index 5.
                if (x < 0 || x > 2 || y < 0 || y > 2 || x * 3 + y >= places.Count)
                {
                    newdata = false;
                    return;
                }
                Place place = places[x * 3 + y];
                if (place.value != 0)
                {
                    newdata = false;
                    return;
                }

                // A remote move goes through the same setPiece path, so it is also encoded, sent
                // and awaited like a local one.
                setPiece(place, player);
                newdata = false;
            }
        }
    }

    /// <summary>
    /// Called from the receive thread; it only stores the move for Update to apply on the main
    /// thread.
    /// </summary>
    public void NetworkInput(int _player, int _x, int _y)
    {
        player = _player;
        x = _x;
        y = _y;
        newdata = true;
    }

    /// <summary>
    /// Called from the receive thread; Update then shows a random picture from bug_images with this
    /// raw text and ends the game.
    /// </summary>
    public void BadData(string _baddatastr)
    {
        baddatastr = _baddatastr;
        baddata = true;
    }
    /// <summary>
    /// Places a piece only when player matches turn; any other combination returns without drawing,
    /// sending or changing state.
    /// </summary>
    public void setPiece(Place place, int player)
    {
        if (player == 1 && turn == 1)
        {
            lastPiece = Instantiate(X_obj, place.transform.position, place.transform.rotation);
        }
        else if (player == 2 && turn == 2)
        {
            lastPiece = Instantiate(O_obj, place.transform.position, place.transform.rotation);
        }
        else
        {
            return;
        }
        setTurn(player == 1 ? 2 : 1);

        // Grid indices from world position on a 6.5-unit spacing centred at the origin: x=-6.5
        // gives column 0, x=0 gives 1, x=6.5 gives 2; y=6.5 gives row 0 and y=-6.5 gives row 2.
        string data = network.handleInputData.EncodeData(player, (int)((place.transform.position.x + 6.5) / 6.5), (int)(Mathf.Abs(place.transform.position.y - 6.5f) / 6.5f));
        // Reset before sending: an earlier ack is not taken for this move, and a quick one is kept.
        ackStatus = -1;
        network.SendData(data);

        // The cell is marked and the wait starts; Update keeps or undoes the move once ackStatus
        // changes.
        lastPlace = place;
        place.value = player;

        waitForAck = true;

    }

    /// <summary>
    /// Shows whose turn it is by copying that piece's sprite and its material colour, made fully
    /// opaque, into turn_image.
    /// </summary>
    void setTurn(int player)
    {
        turn = player;
        if (player == 1)
        {
            Color c = X_obj.GetComponent<Renderer>().sharedMaterial.GetColor("_Color");
            c.a = 1;
            turn_image.color = c;
            turn_image.sprite = X_obj.GetComponent<SpriteRenderer>().sprite;
        }
        else
        {
            Color c = O_obj.GetComponent<Renderer>().sharedMaterial.GetColor("_Color");
            c.a = 1;
            turn_image.color = c;
            turn_image.sprite = O_obj.GetComponent<SpriteRenderer>().sprite;
        }
    }
    /// <summary>
    /// Returns the player (1 or 2) owning any full row, column or diagonal, else -1; places is read
    /// row by row, at index row*3+column.
    /// </summary>
    public int checkWin()
    {
        for (int x = 0; x < 3; x++)
        {
            if (places[x * 3].value != 0 && places[x * 3].value == places[x * 3 + 1].value && places[x * 3 + 1].value == places[x * 3 + 2].value)
            {
                return places[x * 3].value;
            }
        }
        for (int y = 0; y < 3; y++)
        {
            if (places[y].value != 0 && places[y].value == places[y + 3].value && places[y + 3].value == places[y + 6].value)
            {
                return places[y].value;
            }
        }
        if (places[0].value != 0 && places[0].value == places[4].value && places[4].value == places[8].value)
        {
            return places[0].value;
        }
        if (places[2].value != 0 && places[2].value == places[4].value && places[4].value == places[6].value)
        {
            return places[2].value;
        }
        return -1;

    }
}
