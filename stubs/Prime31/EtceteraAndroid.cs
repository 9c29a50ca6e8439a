// Stand-in for Prime31's Etcetera Android plugin (EtceteraAndroid): native alerts, text prompts, e-mail composer and screenshots.
using System.Collections;
using UnityEngine;

/// <summary>
/// Device dialogs. Each call is logged and shows nothing; the user's answer comes only through
/// EtceteraAndroidManager, when a caller (a test playing the user) gives it.
/// </summary>
public static class EtceteraAndroid
{
    public static void showAlert(string title, string message, string positiveButton)
    {
        Debug.Log("EtceteraAndroid.showAlert: " + title + " | " + message + " | " + positiveButton);
    }

    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
        Debug.Log("EtceteraAndroid.showAlert: " + title + " | " + message + " | " + positiveButton + " | " + negativeButton);
    }

    public static void showAlertPrompt(string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton)
    {
        Debug.Log("EtceteraAndroid.showAlertPrompt: " + title + " | " + message + " | " + promptHint);
    }

    public static void showAlertPromptWithTwoFields(string title, string message, string promptHintOne, string promptTextOne, string promptHintTwo, string promptTextTwo, string positiveButton, string negativeButton)
    {
        Debug.Log("EtceteraAndroid.showAlertPromptWithTwoFields: " + title + " | " + message + " | " + promptHintOne + " | " + promptHintTwo);
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        Debug.Log("EtceteraAndroid.showEmailComposer: " + toAddress + " | " + subject);
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath)
    {
        Debug.Log("EtceteraAndroid.showEmailComposer: " + toAddress + " | " + subject + " | " + attachmentFilePath);
    }

    /// <summary>Takes a screenshot into Application.persistentDataPath/filename (nothing is rendered, so no file is written).</summary>
    public static IEnumerator takeScreenShot(string filename)
    {
        Debug.Log("EtceteraAndroid.takeScreenShot: " + filename);
        yield break;
    }
}
