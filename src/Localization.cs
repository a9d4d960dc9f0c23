/*
 * Loads per-language PNG images and position offsets from the streaming assets "Localization"
 * folder and applies them to the extras and logo objects under CEController and MenuController.
 * Awake publishes the static instance. Start launches LoadXml, then swaps in the language's
 * sprites and adds any offsets already in _params. LoadXml fills _params from config.xml. When the
 * config has to be downloaded, ApplyOffsets adds the offsets after the download, so each offset is
 * added once in either case.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Localization : MonoBehaviour
{
    [NonSerialized]
    public static Localization instance;

    /// <summary>
    /// Maps an image key such as "logo_&lt;lang&gt;" to a pixel offset read from config.xml; each
    /// successful load replaces the whole dictionary.
    /// </summary>
    Dictionary<string, Vector2> _params = new Dictionary<string, Vector2>();

    public void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    public void Start()
    {
        // StartCoroutine runs LoadXml up to its first yield. The local-file branch has no yield,
        // so _params is already filled for the lookups below. In the download branch these lookups
        // see an empty dictionary and ApplyOffsets adds the offsets later.
        StartCoroutine(LoadXml());

        string lang = iUI.instance.Language.ToString();
        Texture2D tmpImage = null;
        Vector2 imgSizeOrigin = new Vector2();
        // GetLocalizationImage returns null when the file can't be read, and the Unity null check
        // below then leaves the existing sprite in place.
        tmpImage = GetLocalizationImage("extras_" + lang);
        Image extras = (Image)CEController.instance.transform.FindChild("back/back/extras").GetComponent(typeof(Image));
        if (tmpImage)
        {
            imgSizeOrigin = new Vector2(tmpImage.width, tmpImage.height);
            extras.sprite = Sprite.Create(tmpImage, new Rect(0, 0, imgSizeOrigin.x, imgSizeOrigin.y), imgSizeOrigin / 2);
            // Resizes the Image's rect to the new sprite's pixel size.
            extras.SetNativeSize();
        }
        if (_params.ContainsKey("extras_" + lang))
        {
            // The offset is added to the current position, not assigned, so applying it twice
            // would double the shift; the Vector2 to Vector3 cast sets z to 0.
            extras.transform.localPosition += (Vector3)_params["extras_" + lang];
        }

        tmpImage = GetLocalizationImage("logo_" + lang);
        Image logo = (Image)CEController.instance.transform.FindChild("back/back/logo").GetComponent(typeof(Image));
        SpriteRenderer menuLogo = (SpriteRenderer)MenuController.instance.transform.FindChild("back/art/logo").GetComponent(typeof(SpriteRenderer));
        if (tmpImage)
        {
            imgSizeOrigin = new Vector2(tmpImage.width, tmpImage.height);
            Sprite tmp = Sprite.Create(tmpImage, new Rect(0, 0, imgSizeOrigin.x, imgSizeOrigin.y), imgSizeOrigin / 2);
            logo.sprite = tmp;
            logo.SetNativeSize();

            // A pixels-per-unit of 1 makes one texture pixel one world unit for the
            // SpriteRenderer, with the pivot at the centre.
            Sprite s = Sprite.Create(tmpImage, new Rect(0, 0, imgSizeOrigin.x, imgSizeOrigin.y), new Vector2(0.5f, 0.5f), 1);
            menuLogo.sprite = s;
        }
        if (_params.ContainsKey("logo_" + lang))
        {
            logo.transform.localPosition += (Vector3)_params["logo_" + lang];
        }
        if (_params.ContainsKey("menu_logo_" + lang))
        {
            menuLogo.transform.localPosition += (Vector3)_params["menu_logo_" + lang];
        }
    }

    public string slash
    {
        get
        {
            return "/";
        }
    }

    public System.Collections.IEnumerator LoadXml()
    {
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;

        // Gives "<streamingAssetsPath>/Localization/config.xml".
        string filePath = Path.Combine(Application.streamingAssetsPath, "Localization" + slash + "config.xml");

        // Paths containing a scheme cannot be read through File, so they are fetched with WWW;
        // that branch fills _params once the download completes and then applies the offsets.
        if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            // Suspends the coroutine until the download finishes.
            yield return www;
            try
            {
                xml.LoadXml(www.text);
                _params = new Dictionary<string, Vector2>();
                // Expects <config><images><img name x y/></images></config>; a repeated name keeps
                // the last entry, and x="12" y="-5" gives (12, -5). Only XmlException is caught,
                // so a missing attribute or a non-integer coordinate throws an exception that ends
                // the coroutine.
                foreach (XmlNode _i in xml.SelectSingleNode("config").SelectSingleNode("images").SelectNodes("img"))
                {
                    string _x = _i.Attributes.GetNamedItem("x").Value;
                    string _y = _i.Attributes.GetNamedItem("y").Value;
                    string _name = _i.Attributes.GetNamedItem("name").Value;
                    _params[_name] = new Vector2(int.Parse(_x), int.Parse(_y));
                }
                // Needed only in this branch, because Start's own lookups ran before the download
                // completed.
                ApplyOffsets();
            }
            catch (XmlException e)
            {
                Debug.Log(e);
            }
        }
        else
        if (File.Exists(filePath))
        {
            try
            {
                // No ApplyOffsets call here: this branch finishes inside Start's StartCoroutine
                // call, before Start reads _params.
                xml.Load(filePath);

                _params = new Dictionary<string, Vector2>();

                XmlNode _globalNode = xml.SelectSingleNode("config");
                XmlNode _images = _globalNode.SelectSingleNode("images");
                foreach (XmlNode _i in _images.SelectNodes("img"))
                {
                    string _x = _i.Attributes.GetNamedItem("x").Value;
                    string _y = _i.Attributes.GetNamedItem("y").Value;
                    string _name = _i.Attributes.GetNamedItem("name").Value;
                    _params[_name] = new Vector2(int.Parse(_x), int.Parse(_y));
                }
            }            
            catch (XmlException e)
            {
                Debug.Log(e);
            }         
        }
        else
        {
            // With no config file, _params stays empty and no offsets are applied.
            Debug.Log("Нет файла конфигурации с дополнительными параметрами");           
        }
    }

    /// <summary>
    /// Repeats Start's offset step without touching sprites, looking the three objects up again by
    /// path.
    /// </summary>
    private void ApplyOffsets()
    {
        string lang = iUI.instance.Language.ToString();
        Transform extras = CEController.instance.transform.FindChild("back/back/extras");
        Transform logo = CEController.instance.transform.FindChild("back/back/logo");
        Transform menuLogo = MenuController.instance.transform.FindChild("back/art/logo");
        if (_params.ContainsKey("extras_" + lang))
            extras.localPosition += (Vector3)_params["extras_" + lang];
        if (_params.ContainsKey("logo_" + lang))
            logo.localPosition += (Vector3)_params["logo_" + lang];
        if (_params.ContainsKey("menu_logo_" + lang))
            menuLogo.localPosition += (Vector3)_params["menu_logo_" + lang];
    }

    public Texture2D GetLocalizationImage(string file)
    {
        BinaryReader localize = null;

        try
        {
            FileStream localizeFile = new FileStream(Application.streamingAssetsPath + "/" + "Localization" + "/" + file + ".png", FileMode.Open, FileAccess.Read, FileShare.Read);
            localize = new BinaryReader(localizeFile);
            // Reads at most 10,000,000 bytes, or up to the end of the stream if it is shorter.
            byte[] localizeByte = localize.ReadBytes(10000000);
            Texture2D tmp = new Texture2D(1, 1);
            // LoadImage replaces the 1×1 placeholder with the decoded image's real size.
            tmp.LoadImage(localizeByte);
            return tmp;
        }
        catch (Exception)
        {
            return null;
        }

    }
}
