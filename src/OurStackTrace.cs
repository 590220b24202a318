/*
 * Builds a text stack trace with one indented line per frame, giving the frame index, type name,
 * method name and IL offset. It returns an empty string when the build settings turn the feature
 * off.
 */
using UnityEngine;
using System.Diagnostics;
using System.Reflection;


public class OurStackTrace
{
    public static string StackTrace(int countCutFirstCall = 1)
    {
        if (!BuildDataSettings.Get.defineSTraceActive)
        {
            return string.Empty;
        }

        var offset = "                       ";
        var outText = "\n";

        // Starts at frame 1 by default, which skips this method itself.
        int count = countCutFirstCall;

        var sTrace = new StackTrace(true);
        StackFrame frame = sTrace.GetFrame(count);

        while (frame != null)
        {
            var method = frame.GetMethod();

            var strLine = frame.GetILOffset().ToString();

            var nameClass = method.Name;
            var nameSpace = method.ReflectedType.Name;

            outText += offset + $"({count}) " + nameSpace + "." + nameClass + (strLine == "-1" ? string.Empty : " : " + strLine) + "\n";

            ++count;
            frame = sTrace.GetFrame(count);
        }

        return outText;
    }
}
