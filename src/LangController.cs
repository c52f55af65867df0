using UnityEngine;
using System.IO;

public class LangController : MonoBehaviour
{
    public static LangController instance;

    public enum Language
    {
        Rus,
        Eng
    }
    public TextAsset textRu;
    public TextAsset textEng;
    private System.Xml.XmlTextReader reader;

    public Language currLang;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Scans the whole XML on every call and keeps the attribute from the last element named text;
    /// a missing attribute gives the error string.
    /// </summary>
    public string GetText(string textID)
    {
        string result = "";
        switch (currLang)
        {
            case Language.Rus:

                reader = new System.Xml.XmlTextReader(new StringReader(textRu.text));
                // No resolver, so external entities in the text asset are not fetched.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.Name == "text" && reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        result = reader.GetAttribute(textID);
                    }
                }
                break;

            case Language.Eng:

                reader = new System.Xml.XmlTextReader(new StringReader(textEng.text));
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.Name == "text" && reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        result = reader.GetAttribute(textID);
                    }
                }
                break;
        }
        // An empty or missing text gives the error marker.
        if (string.IsNullOrEmpty(result))
        {
            result = textID + " error localization";
        }
        return result;
    }

    /// <summary>
    /// Toggles between the two languages; texts already shown keep their old language until
    /// re-enabled.
    /// </summary>
    public void ChangeLang()
    {
        if (currLang == Language.Eng)
        {
            currLang = Language.Rus;
        }
        else
        {
            currLang = Language.Eng;
        }
    }
}
