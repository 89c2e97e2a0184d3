// Stand-in of the Prime31 plug-ins (not Prime31): the native progress dialog of the Etcetera
// plug-in is written to the log, as the device would show it; P31Error carries a plug-in error.
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void showProgressDialog(string title, string message)
        {
            Debug.Log("Progress dialog: " + title + " - " + message);
        }

        public static void hideProgressDialog()
        {
            Debug.Log("Progress dialog hidden");
        }
    }

    public class P31Error
    {
        public string message;

        public P31Error(string message)
        {
            this.message = message;
        }
    }
}
