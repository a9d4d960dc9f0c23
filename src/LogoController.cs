/*
 * Loads numbered PNG images logo1.png, logo2.png and so on from the streaming assets Logo folder
 * until one cannot be read, then shows each in turn as a clickable sprite under the child "back".
 * Each sprite fades in from black over about a second and holds for up to two seconds or until
 * clicked. Every logo except the last then fades out and is destroyed. OnOpenBegin starts this
 * sequence, and SplashClose ends a hold early through the shared splash_click flag. Afterwards
 * GameModes decides between switching to the video scene and starting audio preloading, and
 * OnCloseEnd removes whatever sprite is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Security.Cryptography;
using UnityScript.Lang;

[System.Serializable]
public class LogoController : MonoBehaviour
{
    [System.NonSerialized]
    static public LogoController instance;
    /// <summary>
    /// Set by SplashClose through each sprite's click handler and cleared before each logo, so a
    /// click only shortens the logo on screen.
    /// </summary>
    private bool splash_click;
    /// <summary>
    /// Current logo sprite; after the sequence it still holds the last logo, which stays visible
    /// until OnCloseEnd destroys it.
    /// </summary>
    private tk2dBaseSprite spr;

    public virtual void Awake ()
    {
        instance = this;
    }

    public virtual void Start () {

    }

    public virtual void OnCloseBegin () {   
    }

    public virtual void OnCloseEnd () {     
        // Stops the logo sequence if the screen closes part way through, before the sprite it is
        // driving is destroyed.
        StopAllCoroutines();
        if(spr){
            Destroy(spr.gameObject);
            // Each logo gets its own sprite collection object from CreateFromTexture, so it is
            // destroyed along with the sprite.
            Destroy(((tk2dSprite)spr.GetComponent(typeof(tk2dSprite))).Collection.gameObject);
        }
    }

    public virtual void OnOpenEnd () {        
    }

    public virtual void OnOpenBegin () {      
        StartCoroutine_Auto(activate_logo());
    }

    public virtual IEnumerator activate_logo () {
        Transform back = transform.FindChild("back");
        Vector2 texture_size = new Vector2(1366, 768);
        int i = 1;
        UnityScript.Lang.Array files = new UnityScript.Lang.Array();
        WWW www = null;
        Texture2D texture = null;
        FileStream file_stream = null;
        BinaryReader binary_reader = null;
        byte[] data = null;
        // Reads logo1, logo2 and so on until any exception, so numbering must have no gaps: with
        // logo1 and logo3 present, only logo1 is shown.
        for (;;) {
            try{
            file_stream = new FileStream((Application.streamingAssetsPath + "/Logo/logo" + i) + ".png", FileMode.Open, FileAccess.Read, FileShare.Read);
            binary_reader= new BinaryReader(file_stream);
            // Reads at most 10,000,000 bytes of each file.
            data = binary_reader.ReadBytes(10000000);
            texture = new Texture2D(1, 1);
            texture.LoadImage(data);
            }
            catch (Exception e){texture = null;  break;} 
            files.Add(texture);
            i++;
        }
        // Restarted at 1 to count displayed logos, so i equals files.length only on the last one.
        i = 1;
        foreach (var current in files) {
            Texture2D texture_ = (Texture2D)current;
            splash_click = false;
            // The sprite uses a 1366x768 region from the texture origin, anchored at its centre
            // (683, 384).
            var splash = tk2dSprite.CreateFromTexture(texture_, tk2dSpriteCollectionSize.ForTk2dCamera(), new Rect(0, 0, texture_size.x, texture_size.y), texture_size / 2);
            splash.transform.parent = back;
            splash.transform.localPosition = new Vector3(0, 0, -130);
            splash.name = "!SPLASH";
            splash.layer = LayerMask.NameToLayer("UI");
            splash.AddComponent(typeof(BoxCollider));
            ((clickable)splash.AddComponent(typeof(clickable))).OnClick = go => SplashClose();
            spr = ((tk2dBaseSprite)splash.GetComponent(typeof(tk2dBaseSprite)));
            // Starts black so the fade-in below begins from black.
            spr.color = Color.black;
            var scale_factor = default(float);
            var collider = ((BoxCollider)splash.GetComponent(typeof(BoxCollider)));
            float time = 0;
            // Colour follows elapsed time, so about 0.5 seconds in the logo is at half brightness.
            while (time < 0x1) {
                time += Time.deltaTime;
                spr.color = new Color(time, time, time, 1);
                scale_factor = Mathf.Max(Screen.width / texture_size.x, Screen.height / texture_size.y);
        scale_factor = 1;
                splash.transform.localScale = new Vector3(scale_factor, scale_factor, 1);
                yield return null;
            }
            time = 0;
            // Holds for up to two seconds; a click during the fade-in already set the flag, so the
            // hold is skipped.
            while (time < 0x2) {
                if (splash_click) break;
                time += Time.deltaTime;
                scale_factor = Mathf.Max(Screen.width / texture_size.x, Screen.height / texture_size.y);
        scale_factor = 1;
                splash.transform.localScale = new Vector3(scale_factor, scale_factor, 1);
                yield return null;
            }
            // Fades out only when more logos follow: with three logos, the first two fade out and
            // are destroyed and the third stays at full brightness.
            time = 0x1;
            while (i < files.length && time > 0x0) {
                time -= Time.deltaTime;
                spr.color = new Color(time, time, time, 1);
                scale_factor = Mathf.Max(Screen.width / texture_size.x, Screen.height / texture_size.y);
        scale_factor = 1;
                splash.transform.localScale = new Vector3(scale_factor, scale_factor, 1);
                yield return null;
            }
            if (i < files.length) {
                Destroy(spr.gameObject);
                Destroy(((tk2dSprite)spr.GetComponent(typeof(tk2dSprite))).Collection.gameObject);
            }
            i++;
        }
        // Reached after the last logo, or straight away when logo1 cannot be read.
        if (GameModes.instance.showVideo) {
            SceneController.instance.SetScene(Scene.Video);
        }else{
            StartCoroutine_Auto(VideoController.instance.PreloadAudio());
        }
    }
    public virtual void SplashClose () {
        splash_click = true;
    }
}
