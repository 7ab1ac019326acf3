/*
 * Captures the screen to a fixed file under the app's persistent data path and then, on a device,
 * shares it through an Android send intent carrying the image, a message and the store link. The
 * capture coroutine clears the old file first, and the share coroutine waits until the new file
 * appears before building the intent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class Share_Screenshot : MonoBehaviour
{
    public string GooglePlayLink;

    public Canvas canvas;

    public void takeScreenShotAndShare()
    {
        StartCoroutine(takeScreenshotAndSave());
    }

    IEnumerator takeScreenshotAndSave()
    {
        yield return new WaitForEndOfFrame();

        // One fixed file name is reused, so each share overwrites the previous capture.
        string destination = Application.persistentDataPath + "/ScreenShots/" + "temp_screenshot.png";
        Directory.CreateDirectory(Application.persistentDataPath + "/ScreenShots/");
        // Deleting the old capture first means the wait in shareScreenshot ends only when the new
        // image has been written.
        File.Delete(destination);
        
        // On mobile the capture takes a name under persistentDataPath, and is written at the end of the frame.
        Application.CaptureScreenshot("ScreenShots/" + "temp_screenshot.png");
        
        StartCoroutine(shareScreenshot(destination)); 

    }

    IEnumerator shareScreenshot(string destination)
    {
        string ShareSubject = "Share Screenshot!";
        string shareLink = "Get it for FREE!\n" + GooglePlayLink;
        string textToShare = "Check this game!";

        if (!Application.isEditor)
        {
            // The existence check runs once per frame until the asynchronous capture lands. In the
            // editor this wait and the intent are skipped.
            while (!File.Exists(destination))
                yield return null;
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
  
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), textToShare + shareLink);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), ShareSubject);
            intentObject.Call<AndroidJavaObject>("setType", "image/png");


            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);        
        }
        yield return null;
    }
}
