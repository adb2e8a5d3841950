/*
 * Exports one language's text resource to an XML file. ExportXml picks a two-letter code from
 * systemLanguage, loads the TextAsset "lang_" plus that code from Resources, turns each key=value
 * entry into an item element and writes the result to xmlDirectory/xmlName.
 */
using UnityEngine;
using System.IO;

public class XmlConverterScript : MonoBehaviour 
{
    public string xmlDirectory = "c:/temp";
    public string xmlName = "hank.ingame.text.xml";

    public SystemLanguage systemLanguage;

    public void ExportXml()
    {
        string currentLanguage = "en";

        // Only English, French, German, Italian and Spanish have codes; every other language falls
        // back to en.
        switch (systemLanguage)
        {
            case SystemLanguage.English:
                currentLanguage = "en";
                break;
            case SystemLanguage.French:
                currentLanguage = "fr";
                break;
            case SystemLanguage.German:
                currentLanguage = "de";
                break;
            case SystemLanguage.Italian:
                currentLanguage = "it";
                break;
            case SystemLanguage.Spanish:
                currentLanguage = "es";
                break;
            default:
                currentLanguage = "en";
                break;
        }

        TextAsset txt = Resources.Load("lang_" + currentLanguage) as TextAsset;

        Debug.Log("Export to xml - language: " + currentLanguage + " - destination: " + xmlDirectory + "/" + xmlName);

        string data = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
        data += "<language key=\"" + currentLanguage + "\">\n";
        data += "<category name=\"hank.ingame.text\">\n";

        // Without the resource, the file still gets the header and an empty category.
        if (txt != null)
        {
            string input = txt.text;
            // Entries are separated by '|'. For example, "TITLE=Hello|" gives an item named TITLE
            // holding Hello, and the empty piece after the last bar is skipped.
            string[] lines = input.Split('|');

            foreach (string line in lines)
            {
                string[] pair = line.Split('=');
                // Pieces with no '=' or more than one are dropped, so a value that contains '='
                // does not appear in the output.
                if (pair.Length == 2)
                {
                    data += "<item name=\"" + pair[0].Trim() + "\">\n";
                    data += "<![CDATA[" + pair[1].Trim() + "]]>\n";
                    data += "</item>\n";
                }
            }
        }

        data += "</category>\n";
        data += "</language>";

        // Overwrites any existing file, and the directory must already exist.
        File.WriteAllText(xmlDirectory + "/" + xmlName, data);

        Debug.Log("Export Finished!");
    }

    public void ConvertXml()
    {
        Debug.Log("Warning! Convert is disabled in code (beacause of System.XML package)");
    }
}
