/*
 * Checks the game's rules on bare objects made outside any scene: move text both ways, win lines
 * on a nine-cell board, and the port field's filter.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Xunit;

public class RuleTests
{
    [Fact]
    public void MovesAreEncodedAndDecoded()
    {
        HandleInputData handleInputData = new HandleInputData();
        Assert.Equal("1,2,0", handleInputData.EncodeData(1, 0, 2));
        Assert.Equal((1, 2, 0), handleInputData.DecodeData("1,2,0"));
        // Too few fields or a field that is not a number decode with player -1.
        Assert.Equal(-1, handleInputData.DecodeData("1,2").player);
        Assert.Equal(-1, handleInputData.DecodeData("1,a,0").player);
    }

    [Fact]
    public void CheckWinFindsEachKindOfLine()
    {
        // A row, a column, each diagonal, then a full board with no line, which gives -1.
        Assert.Equal(1, Winner(1, 1, 1, 0, 2, 2, 0, 0, 0));
        Assert.Equal(2, Winner(1, 2, 0, 1, 2, 0, 0, 2, 1));
        Assert.Equal(1, Winner(1, 2, 0, 2, 1, 0, 0, 0, 1));
        Assert.Equal(2, Winner(1, 1, 2, 1, 2, 0, 2, 0, 0));
        Assert.Equal(-1, Winner(1, 2, 1, 1, 2, 2, 2, 1, 1));
    }

    [Fact]
    public void PortFieldKeepsOnlyANonzeroNumber()
    {
        Assert.Equal("900", Type("90a0"));
        Assert.Equal("", Type("0"));
    }

    static int Winner(params int[] values)
    {
        // Only each Place's value is set; places run row by row, as on the board.
        GameCore gameCore = new GameCore { places = values.Select(value => new Place { value = value }).ToList() };
        return gameCore.checkWin();
    }

    static string Type(string text)
    {
        TMP_InputField field = new TMP_InputField();
        ValidateInpt validate = new ValidateInpt();
        // Hooked up the same way the Menu scene wires its port fields.
        field.onValueChanged += value => validate.Number(field);
        foreach (char c in text)
        {
            field.text += c;
        }
        return field.text;
    }
}
