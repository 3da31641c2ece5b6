/*
 * Joins any arguments with ", " into one log line. Log(1, "a") logs "1, a", and a null argument
 * adds nothing.
 */
using UnityEngine;
using System.Text;
 
public static class DebugUtl {
    public static void Log(params object[] objects) {
        StringBuilder sb = new StringBuilder();
        bool head = true;
        foreach (object o in objects) {
            if (!head) sb.Append(", ");
            else head = false;
            sb.Append(o);
        }
        Debug.Log(sb);
    }
}
