using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml;

/// <summary>
/// This class automatically imports localised strings as required
/// and also provides static accessors to the data. Common data are kept in memory, etc.
/// This script should be attached to Util or another persistent GameObject
/// </summary>

public class StringDictionary : MonoBehaviour
{
   
    /// <summary>
    /// Singleton reference
    /// </summary>
    public static StringDictionary instance = null;
		
        private string config_file_name = "config";
        private string file_extension = ".xml";

        /// <summary>
        /// This method loads only once when the object is introduced to the scene.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                // The phrase table is static and filled once, so the object is kept across scenes
                // to keep receiving OnLevelWasLoaded.
                DontDestroyOnLoad(this.gameObject);

                string config = loadInstruction();
                fillDictionary(config);
            }
            else if (instance != this)
            {
                Destroy(this.gameObject);
            }

            // This runs on every Awake, including on a duplicate about to be destroyed, so the
            // current scene's texts are localised even when the singleton already exists.
            OnLevelWasLoaded(0);
        }


        private string loadInstruction() 
        {
            TextAsset text_asset = Resources.Load<TextAsset>(config_file_name);

            string dictionary_name = getDictionaryName(text_asset.text);
            
            // Resources.Load returns null when no asset has that name, and reading text from it
            // then throws, so the named file must exist under a Resources folder.
            TextAsset new_text_asset = Resources.Load<TextAsset>(dictionary_name);
            
            return new_text_asset.text;
        }

        private string getDictionaryName(string configText) 
        {
            // The config is not parsed as XML: the name is taken from the first quote after the
            // word "Dictionary" up to the first ".xml", so the extension must appear in the config
            // but is cut off for Resources.Load.
            int open_index = configText.IndexOf("Dictionary");
            open_index = configText.IndexOf('"', open_index) + 1;

            int length_to_close_tag = configText.IndexOf(file_extension, open_index) - open_index;
            return configText.Substring(open_index, length_to_close_tag);
        }

        private static Dictionary<string, string> Strings = new Dictionary<string, string>();
 
        private void fillDictionary(string xmlText) 
        {

            XmlDocument document = new XmlDocument();
            // No resolver is set, so the loaded XML cannot pull in external entities or DTDs.
            document.XmlResolver = null;

            document.LoadXml(xmlText);
           

            foreach(XmlNode x in document.DocumentElement) 
            {
                if (x.Name != "group") 
                {
                    continue;   
                }

                foreach (XmlNode y in x.ChildNodes) 
                {
                    if (y.Name != "phrase") 
                    {
                        continue;       
                    }

                    // Attributes are read by position, not by name: the first is the key and the
                    // second the text.
                    if (y.Attributes.Count < 2) 
                    {
                        continue;       
                    }

                    // Keys are stored wrapped in percent signs, e.g. id "score" becomes "%score%",
                    // which is the form placed in on-screen Text fields.
                    string key = '%' + y.Attributes[0].Value + '%';
                    // A tilde in the source text stands for a line break.
                    string value = y.Attributes[1].Value.Replace('~','\n');

                    // On duplicate keys the first phrase wins and later ones are ignored.
                    if (!Strings.ContainsKey(key)) 
                    {
                        Strings.Add(key, value);
                    }
                }
            }
        }


    /// <summary>
    /// Replaces the keys in all Text components of the scene's canvases
    /// with their localised strings.
    /// </summary>
    /// <param name="level">The index of the loaded level</param>
    void OnLevelWasLoaded(int level)
    {
 
        Canvas[] ArrayOfCanvases = FindObjectsOfType<Canvas>();
        foreach(Canvas canvas in ArrayOfCanvases){
 
            // Passing true includes inactive Text components, so hidden panels are translated
            // before they are shown.
            Text[] stringFields = canvas.GetComponentsInChildren<Text>(true);
 
            foreach(Text message in stringFields){
 
 
                // Each text is replaced by its translation, so a text already translated stays as
                // it is on later scene loads unless it still matches a key.
                message.text = getText(message.text);
 
            }
 
        }
 
    }
 
    //-Functions-
 
    /// <summary>
    /// Returns the appropriate test based on its key from the locally stored strings
    /// </summary>
    /// <returns>The text translated into a string for localisation</returns>
    /// <param name="key">the key of the item to retrieve</param>
    public static string getText(string key)
    {
 
        string returnString;
        Strings.TryGetValue(key, out returnString);
        //If no key is associated with a text in the dictionary, then return the key.
        if(returnString == null || returnString == string.Empty){
 
            return key;
        }else{
 
            return returnString;
        }
        
    }
 
    /// <summary>
    /// Accesses a string value from the Dictionary by the key with Tags added.
    /// </summary>
    /// <returns>The string value associated with the key</returns>
    /// <param name="key">The key to the value requested from the Dictionary</param>
    public static string getTextByKey(string key)
    {
        
        string stringToReturn = getText("%" + key + "%");

        //Return the key value itself.
        if (stringToReturn[0] == '%'){
            return key;
        }else{
            return stringToReturn;
        }
 
    }
 
    /// <summary>
    /// If the string contains a #p, the parameter insert into the string.
    /// </summary>
    /// <returns>The text with parameter.</returns>
    /// <param name="key">Key value to the dictionary</param>
    /// <param name="parameter">Parameter to be inserted into the string.</param>
    public static string getTextWithParameter<T>(string key, T parameter)
    {

        string stringToReturn = getTextByKey(key);
 
        //If a key doesn not exist return the key
        if(("%" + key + "%") == stringToReturn){
 
            return key;
        }
        // Every "#p" is replaced, not only the first.
        stringToReturn = stringToReturn.Replace("#p", parameter.ToString());
        return stringToReturn;
        
    }

    /// <summary>
    /// If the string contains a #p, the parameter value is treated as a key and is used for a dictionary lookup.
    /// </summary>
    /// <returns>The text with parameter.</returns>
    /// <param name="key">Key value to the dictionary</param>
    /// <param name="key_parameter">Key whose text is inserted into the string.</param>
    public static string getTextWithKeyParameter<T>(string key, T key_parameter)
    {

        string stringToReturn = getTextByKey(key);
 
        //If a key doesn not exist return the key
        if(("%" + key + "%") == stringToReturn){
 
            return key;
        }

        // The parameter is looked up as a key; if it has no translation its own text is inserted.
        string parameter = getTextByKey(key_parameter.ToString());

        stringToReturn = stringToReturn.Replace("#p", parameter);
        
        return stringToReturn;
    }
}
