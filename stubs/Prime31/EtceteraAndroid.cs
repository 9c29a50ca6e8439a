// Stand-in for Prime31's Etcetera Android plugin (EtceteraAndroid): native alerts, text prompts, e-mail composer and screenshots (blank, as nothing is rendered).
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;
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

    /// <summary>
    /// Takes a screenshot at the end of the frame into Application.persistentDataPath/filename, as a PNG of the
    /// screen's size. Nothing is rendered, so the image is blank (black).
    /// </summary>
    public static IEnumerator takeScreenShot(string filename)
    {
        Debug.Log("EtceteraAndroid.takeScreenShot: " + filename);
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        MemoryStream pixels = new MemoryStream();
        using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Fastest))
        {
            // Each row: filter type 0, then width RGB pixels, all zero.
            byte[] row = new byte[1 + 3 * width];
            for (int y = 0; y < height; y++)
                zlib.Write(row, 0, row.Length);
        }

        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
        byte[] header = new byte[13];
        WriteBigEndian(header, 0, (uint)width);
        WriteBigEndian(header, 4, (uint)height);
        header[8] = 8;  // bits per channel
        header[9] = 2;  // RGB
        WriteChunk(png, "IHDR", header);
        WriteChunk(png, "IDAT", pixels.ToArray());
        WriteChunk(png, "IEND", new byte[0]);
        File.WriteAllBytes(Application.persistentDataPath + "/" + filename, png.ToArray());
    }

    static void WriteChunk(Stream png, string type, byte[] data)
    {
        byte[] chunk = new byte[12 + data.Length];
        WriteBigEndian(chunk, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
        Buffer.BlockCopy(data, 0, chunk, 8, data.Length);
        // CRC-32 (polynomial 0xEDB88320) of the chunk's type and data.
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < 8 + data.Length; i++)
        {
            crc ^= chunk[i];
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        WriteBigEndian(chunk, 8 + data.Length, ~crc);
        png.Write(chunk, 0, chunk.Length);
    }

    static void WriteBigEndian(byte[] buffer, int offset, uint value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }
}
