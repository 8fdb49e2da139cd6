// Stands in for the game's ToastMessage (Android toast notifications): the toast is printed.
using UnityEngine.PlayerLoop;

public static class ToastMessage
{
    public static void ShowCustom(string text)
    {
        Host.Print("[toast] " + text);
    }
}
