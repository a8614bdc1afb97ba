/*
 * Saves a high-resolution PNG of what this object's camera sees. The shot is taken in LateUpdate
 * when the l key is pressed or after SnapPicture has been called.
 */
using UnityEngine;
using System.IO;
using System ;

public class ScreenShot : MonoBehaviour 
{
    public int resWidth = 2550; // 2550 
    public int resHeight = 3300; // 3300
 
    private bool takeHiResShot = false;
 
    /// <summary>
    /// Builds a path in a screenshots folder one level above Application.dataPath, named like
    /// screen_2550x3300_ followed by a timestamp to the second. Two shots in the same second get
    /// the same name, and the later one overwrites the earlier.
    /// </summary>
    public static string ScreenShotName(int width, int height) {
        return string.Format("{0}/../screenshots/screen_{1}x{2}_{3}.png", 
                             Application.dataPath, 
                             width, height, 
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }
 
    public void SnapPicture()
    {
        takeHiResShot = true;
    }
 
    void LateUpdate() {
        // The OR keeps a SnapPicture request pending until this frame.
        takeHiResShot |= Input.GetKeyDown("l");
        if (takeHiResShot)
        {
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            // The camera renders into rt, which must be active for ReadPixels to copy it. Both are
            // reset afterwards so that later frames render to the screen again.
            camera.targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            camera.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            camera.targetTexture = null;
            RenderTexture.active = null; // added to avoid errors
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            string filename = ScreenShotName(resWidth, resHeight);
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            System.IO.File.WriteAllBytes(filename, bytes);
            if (Context.debugFlag)
            {
            	Debug.Log(string.Format("Took screenshot to: {0}", filename));
            }
            takeHiResShot = false;
        }
    }
}
