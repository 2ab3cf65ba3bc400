using UnityEngine;

namespace ElteVan.Mimicry.UI.Input
{
    /// <summary>
    /// Shows a free cursor for menus and hides and locks it for play.
    /// </summary>
    public static class CursorController
    {
        public static bool IsVisibleCursor => Cursor.visible;

        public static void EnableCursor()
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        public static void DisableCursor()
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
    }
}
