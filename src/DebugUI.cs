/*
 * Appends each message to an accumulated string and shows the whole history in one text element;
 * SetUp never clears it.
 */
using TMPro;
using UnityEngine;

public class DebugUI : Singleton<DebugUI>
{
    public TextMeshProUGUI msg;
    public string _message;
    
 public void SetUp(string message)
    {
        _message += message;
        msg.text = _message;
    }
   

}
