/*
 * Removes the last typed character whenever the field is non-empty but does not parse to a nonzero
 * integer.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ValidateInpt : MonoBehaviour
{
    public void Number(TMP_InputField field)
    {
        int value = -1;
        int.TryParse(field.text, out value);
        if (value == 0 && field.text.Length > 0)
        {
            field.text = field.text.Remove(field.text.Length - 1);
        }
    }

}
