/*
 * Stores the addresses, ports and player number that the menu sets for the game.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/Config", order = 1)]
public class Config : ScriptableObject
{
    public string IP;
    public int port;
    public int bridge_port;
    public int playerId = 1;
}
