public partial class XmlController : UnityEngine.MonoBehaviour
{
    public virtual void EnvironmentSave()
    {
        // With no level name there is nothing to save, so no file is written.
        if (GameController.instance.LevelName == string.Empty) return;

        // The file is streamingAssets/Levels/<LevelName>_env.xml, the same path EnvironmentLoad
        // builds. doc.Save later overwrites any existing file there.
        string fileName = UnityEngine.Application.streamingAssetsPath + "/Levels/" + GameController.instance.LevelName + "_env.xml";

        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty));

        System.Xml.XmlAttribute attribute = null;
        // One dictionary is refilled per element: its pairs become attributes on the node being
        // built. A fresh instance is made before each element so keys do not carry over.
        System.Collections.Generic.Dictionary<string, string> item = new System.Collections.Generic.Dictionary<string, string>();

        // level
        System.Xml.XmlNode level = doc.CreateElement("level");
        doc.AppendChild(level);

        // level settings
        System.Xml.XmlNode settings = doc.CreateElement("settings");
        item = new System.Collections.Generic.Dictionary<string, string>();

        // The Unity object's implicit bool check turns a missing foreground into an empty name.
        // The empty name still gets written as the foreground attribute.
        string foreground = GameController.instance.ForegroundImage ? GameController.instance.ForegroundImage.name : string.Empty;

        item["foreground"] = foreground;

        // Mirror flags are written only when a foreground exists. They are presence-only
        // attributes: the loader tests whether they exist and ignores the "1".
        if (foreground != string.Empty)
        {
            if (EditorController.instance.ForegroundMirroredHorizontal) item["foregroundMH"] = "1";
            if (EditorController.instance.ForegroundMirroredVerical) item["foregroundMV"] = "1";
        }

        if (foreground != string.Empty)
        {
            // Offsets are stored only when non-zero. On load, an absent offset leaves that axis as
            // SetForeground left it.
            if (GameController.instance.ForegroundImage.transform.position.x != 0) item["foregroundDeltaX"] = GameController.instance.ForegroundImage.transform.position.x.ToString();
            if (GameController.instance.ForegroundImage.transform.position.y != 0) item["foregroundDeltaY"] = GameController.instance.ForegroundImage.transform.position.y.ToString();
        
            // Only the x component is stored, and only when the scale differs from (1,1,1).
            // EnvironmentLoad applies that one value to both x and y. For example, a scale of (2,
            // 2, 1) saves "2" and loads back as x=2, y=2.
            if (GameController.instance.ForegroundImage.transform.localScale != UnityEngine.Vector3.one) item["foregroundScale"] = GameController.instance.ForegroundImage.transform.localScale.x.ToString();
        }

        // Each enabled sound flag becomes an attribute valued "1". On load, presence means true
        // and absence means false.
        if (iUI.instance.          SFXSun)   item["SFXSun"]   = "1";
        if (iUI.instance.         SFXMoon)   item["SFXMoon"]  = "1";
        if (iUI.instance.         SFXRain)   item["SFXRain"]  = "1";
        if (iUI.instance.         SFXSnow)   item["SFXSnow"]  = "1";
        if (iUI.instance.          SFXAsh)   item["SFXAsh"]   = "1";
        if (iUI.instance.         SFXBird)   item["SFXBird"]  = "1";
        if (iUI.instance.        SFXCloud)   item["SFXCloud"] = "1";

        foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in item)
        {
            attribute = doc.CreateAttribute(kvp.Key);
            attribute.Value = kvp.Value;
            settings.Attributes.Append(attribute);
        }
        level.AppendChild(settings);

        // environment
        System.Xml.XmlNode environments = doc.CreateElement("environments");
        // Each registered environment component becomes one env element. name, collection, order,
        // x and y are always written. The other attributes appear only when they differ from their
        // defaults (1, false, white, 0), which keeps files short.
        foreach (EnvComponent envComponent in EnvController.instance.Environments)
        {
            System.Xml.XmlNode env = doc.CreateElement("env");
            item = new System.Collections.Generic.Dictionary<string, string>();
            item["name"] = envComponent.Name;
            item["collection"] = envComponent.Collection;
            item["order"] = envComponent.Order.ToString();
            item["x"] = envComponent.transform.position.x.ToString();
            item["y"] = envComponent.transform.position.y.ToString();
            if (envComponent.Scale != 1) item["Scale"] = envComponent.Scale.ToString();
            if (envComponent.ScaleX != 1) item["ScaleX"] = envComponent.ScaleX.ToString();
            if (envComponent.ScaleY != 1) item["ScaleY"] = envComponent.ScaleY.ToString();
            // bool.ToString writes "True", but the loader only checks that the attribute is
            // present.
            if (envComponent.Invert) item["Invert"] = envComponent.Invert.ToString();
            if (envComponent.Light != 1) item["Light"] = envComponent.Light.ToString();
            // Color.ToString produces Unity's "RGBA(r, g, b, a)" text, and that string is what
            // parseColor receives on load.
            if (envComponent.Color != UnityEngine.Color.white) item["Color"] = envComponent.Color.ToString();

            // model and angle3D are written only when Angle3D is not -1. angle3D is additionally
            // skipped unless it is positive, so 0 and -1 leave no angle3D attribute.
            if (envComponent.Angle3D != -1)
            {
                if (envComponent.Model != 0) item["model"] = envComponent.Model.ToString();
                if (envComponent.Angle3D > 0) item["angle3D"] = envComponent.Angle3D.ToString();
            }

            // The as-cast yields null for other component types, and the Unity bool check then
            // skips the foam field.
            EnvironmentWaterFoam foam = envComponent as EnvironmentWaterFoam;
            if (foam && foam.FoamAngle != 0) item["angleFoam"] = foam.FoamAngle.ToString();

            // Waterfall components carry two extra foam angles, each stored only when non-zero.
            EnvironmentWaterfall waterfall = envComponent as EnvironmentWaterfall;
            if (waterfall)
            {
                if (waterfall.FoamAngleX != 0) item["FoamAngleX"] = waterfall.FoamAngleX.ToString();
                if (waterfall.FoamAngleY != 0) item["FoamAngleY"] = waterfall.FoamAngleY.ToString();
            }

            foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in item)
            {
                attribute = doc.CreateAttribute(kvp.Key);
                attribute.Value = kvp.Value;
                env.Attributes.Append(attribute);
            }
            environments.AppendChild(env);
        }
        level.AppendChild(environments);

        doc.Save(fileName);
    }
    /// <summary>
    /// An empty filename falls back to the current level name. The file read is
    /// &lt;name&gt;_env.xml under streamingAssets/Levels.
    /// </summary>
    public virtual void EnvironmentLoad(string filename)
    {
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        System.Xml.XmlAttribute attribute = null;

        // level name
        if (filename == string.Empty)
            filename = GameController.instance.LevelName;

        // load
        string fileName = UnityEngine.Application.streamingAssetsPath + "/Levels/" + filename + "_env.xml";
        // A missing file returns silently. Malformed XML is logged as a warning and also returns,
        // so no settings or environments are applied. Only XmlException is caught.
        if (System.IO.File.Exists(fileName))
        {
            try { doc.Load(fileName); }
            catch (System.Xml.XmlException exception)
            {
                UnityEngine.Debug.LogWarning(exception);
                return;
            }
        }
        else return;

        // level
        System.Xml.XmlNode level = doc.SelectSingleNode("level");

        // settings
        System.Xml.XmlNode settings = level.SelectSingleNode("settings");
        // The settings element is optional. Without it, the foreground and sound flags keep their
        // current values.
        if (settings != null)
        {
            System.Xml.XmlAttributeCollection attributes = settings.Attributes;

            System.Xml.XmlNode foreground = attributes.GetNamedItem("foreground");
            if (foreground != null)
            {
                // A flag attribute counts as set when it exists, whatever its value.
                bool MH = attributes.GetNamedItem("foregroundMH") != null ? true : false;
                bool MV = attributes.GetNamedItem("foregroundMV") != null ? true : false;

                // The editor's mirror state is synced first. The same flags are then passed to
                // UpdateForeground right after SetForeground loads the image by name.
                EditorController.instance.ForegroundMirroredHorizontal = MH;
                EditorController.instance.ForegroundMirroredVerical = MV;

                GameController.instance.SetForeground(foreground.Value);
                GameController.instance.UpdateForeground(MH, MV);

                // Offsets and scale are applied after SetForeground, so they act on the image it
                // set up and override its placement.
                attribute = null;

                attribute = (System.Xml.XmlAttribute)attributes.GetNamedItem("foregroundDeltaX");
                if (attribute != null)
                {
                    // Only x is replaced. y and z of the current position are kept.
                    float foregroundDeltaX = float.Parse(attribute.Value);
                    UnityEngine.Vector3 position = GameController.instance.ForegroundImage.transform.position;
                    position.x = foregroundDeltaX;
                    GameController.instance.ForegroundImage.transform.position = position;
                }

                attribute = (System.Xml.XmlAttribute)attributes.GetNamedItem("foregroundDeltaY");
                if (attribute != null)
                {
                    float foregroundDeltaY = float.Parse(attribute.Value);
                    UnityEngine.Vector3 position = GameController.instance.ForegroundImage.transform.position;
                    position.y = foregroundDeltaY;
                    GameController.instance.ForegroundImage.transform.position = position;
                }

                attribute = (System.Xml.XmlAttribute)attributes.GetNamedItem("foregroundScale");
                if (attribute != null)
                {
                    // The single saved scale goes to x and then again to y, while z is untouched.
                    // The value is parsed twice and the transform written twice.
                    float foregroundScale = float.Parse(attribute.Value);
                    UnityEngine.Vector3 localScale = GameController.instance.ForegroundImage.transform.localScale;
                    localScale.x = foregroundScale;
                    GameController.instance.ForegroundImage.transform.localScale = localScale;
                             foregroundScale = float.Parse(attribute.Value);
                             localScale      = GameController.instance.ForegroundImage.transform.localScale;
                    localScale.y = foregroundScale;
                    GameController.instance.ForegroundImage.transform.localScale = localScale;
            }   }

            // These assignments run whenever settings exists, so every flag absent from the file
            // is reset to false.
            iUI.instance.          SFXSun     = attributes.GetNamedItem("SFXSun"  ) != null ? true : false;
            iUI.instance.         SFXMoon     = attributes.GetNamedItem("SFXMoon" ) != null ? true : false;
            iUI.instance.         SFXRain     = attributes.GetNamedItem("SFXRain" ) != null ? true : false;
            iUI.instance.         SFXSnow     = attributes.GetNamedItem("SFXSnow" ) != null ? true : false;
            iUI.instance.          SFXAsh     = attributes.GetNamedItem("SFXAsh"  ) != null ? true : false;
            iUI.instance.         SFXBird     = attributes.GetNamedItem("SFXBird" ) != null ? true : false;
            iUI.instance.        SFXCloud     = attributes.GetNamedItem("SFXCloud") != null ? true : false;
        }

        // environments
        System.Xml.XmlNodeList envs = level.SelectSingleNode("environments").SelectNodes("env");
        // Each env element creates a new component through EnvController.Add. Its name and
        // collection attributes must be present, because they are read without null checks.
        foreach (System.Xml.XmlNode env in envs)
        {
            EnvComponent envComponent = EnvController.instance.Add(env.Attributes.GetNamedItem("name").Value, env.Attributes.GetNamedItem("collection").Value);

            // When Add finds nothing for that name and collection, the pair is logged and the
            // element is skipped.
            if (!envComponent)
            {
                UnityEngine.Debug.Log("окружение не найдено: " + env.Attributes.GetNamedItem("name").Value + " - " + env.Attributes.GetNamedItem("collection").Value);
                continue;
            }

            attribute = null;

            // Positions are rounded to whole units. A saved x of 12.6 therefore becomes 13, so
            // fractional positions from the saved transform do not survive a round trip.
            envComponent.Pos = new UnityEngine.Vector2(
                (float)UnityEngine.Mathf.Round(float.Parse(env.Attributes.GetNamedItem("x").Value)),
                (float)UnityEngine.Mathf.Round(float.Parse(env.Attributes.GetNamedItem("y").Value))
            );

            // Every attribute from here on is optional. An absent one leaves the default that Add
            // gave the component.
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("order");
            if (attribute != null) envComponent.Order = int.Parse(attribute.Value);
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("Scale");
            if (attribute != null) envComponent.Scale = float.Parse(attribute.Value);
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("ScaleX");
            if (attribute != null) envComponent.ScaleX = float.Parse(attribute.Value);
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("ScaleY");
            if (attribute != null) envComponent.ScaleY = float.Parse(attribute.Value);
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("Invert");
            // Presence alone sets Invert, matching the saver, which writes it only when true.
            if (attribute != null) envComponent.Invert = true;
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("Light");
            if (attribute != null) envComponent.Light = float.Parse(attribute.Value);
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("Color");
            if (attribute != null) envComponent.Color = parseColor(attribute.Value);
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("angle3D");
            if (attribute != null) envComponent.Angle3D = float.Parse(attribute.Value);
            attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("model");
            // model is parsed as a float and truncated to int, so "3.7" becomes 3.
            if (attribute != null) envComponent.Model = (int)float.Parse(attribute.Value);

            // The subtype checks mirror those in EnvironmentSave: foam components read angleFoam,
            // and waterfalls read FoamAngleX and FoamAngleY.
            EnvironmentWaterFoam foam = envComponent as EnvironmentWaterFoam;
            if (foam)
            {
                attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("angleFoam");
                if (attribute != null) foam.FoamAngle = float.Parse(attribute.Value);
            }

            EnvironmentWaterfall waterfall = envComponent as EnvironmentWaterfall;
            if (waterfall)
            {
                attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("FoamAngleX");
                if (attribute != null) waterfall.FoamAngleX = float.Parse(attribute.Value);
                
                attribute = (System.Xml.XmlAttribute)env.Attributes.GetNamedItem("FoamAngleY");
                if (attribute != null) waterfall.FoamAngleY = float.Parse(attribute.Value);
            }
        }
    }
    /// <summary>
    /// Forwards to the LevelLoad overload that takes an Action, passing null.
    /// </summary>
    public virtual void LevelLoad() {LevelLoad(default(System.Action));}

}
