// Stand-in for the NativeShare plugin (Android share sheet): records every share request in Shared; opens nothing.
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
    public class Request
    {
        public string Body, FilePath, Url, Subject, MimeType, ChooserText;
        public bool Chooser;
    }

    /// <summary>Every Share call since the last Engine.Reset (stand-in record, not plugin API).</summary>
    public static readonly List<Request> Shared = new List<Request>();

    static NativeShare()
    {
        Engine.Resetting += () => Shared.Clear();
    }

    public static void Share(string body, string filePath = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "Select sharing app")
    {
        Shared.Add(new Request { Body = body, FilePath = filePath, Url = url, Subject = subject, MimeType = mimeType, Chooser = chooser, ChooserText = chooserText });
        Debug.Log("NativeShare: " + mimeType + " " + (filePath ?? "") + " " + (body ?? ""));
    }
}
