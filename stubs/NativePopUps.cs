// Stand-in for the native rate dialog: no dialog is shown; each request writes a line and is
// counted.
using UnityEngine;

public class NativePopUpsTab : Component
{
    public int asked;

    public void RateDialogPopUp()
    {
        asked++;
        Debug.Log("rate dialog: please rate the game");
    }
}

public class IOSRateUsPopUp : Component { }
