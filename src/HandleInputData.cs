/*
 * Converts moves to and from comma-separated text; any string that does not yield three integers
 * decodes as player -1.
 */
using System;
using UnityEngine;

//Mã hóa và giải mã dữ liệu gửi qua lại giữa 2 máy
public class HandleInputData : MonoBehaviour
{
    [HideInInspector]
    public GameCore gameCore;
    void Start()
    {
        gameCore = Camera.main.GetComponent<GameCore>();
    }

    public (int player, int x, int y) DecodeData(string data)
    {
        try
        {
            string[] split = data.Split(new char[] { ',' });
            int player = int.Parse(split[0]);
            int x = int.Parse(split[1]);
            int y = int.Parse(split[2]);
            return (player, x, y);
        }
        catch (Exception)
        {
            return (-1, 0, 0);
        }
    }
    /// <summary>
    /// Writes y before x, so GameCore's column x and row y go out as row then column, which
    /// DecodeData returns as x and y.
    /// </summary>
    public string EncodeData(int player, int x, int y)
    {
        return string.Format("{0},{1},{2}", player, y, x);
    }

    void Update()
    {

    }
}
