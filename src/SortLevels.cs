/*
 * A debug tool for renumbering a pack of level files: SortLevels builds 150 DebugSortButton rows,
 * each showing a level number and an input for its new number, then saveNewPackage copies every
 * level file under its new number into a separate folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DebugSortButton : MonoBehaviour
{
    public Text level_num;
    public InputField input;

    public int current_index = 0;
    public int start_index = 0;

    public Color default_color;
    public Color changed_color;

    /// <summary>
    /// Looks up the children named "Number" and "InputField", so it has to run before endEdit
    /// touches input.
    /// </summary>
    public void setIndex(int index)
    {
        start_index = current_index = index;

        level_num = CommonIncludes.getChildGameObject(gameObject, "Number").GetComponent<Text>();
        input = CommonIncludes.getChildGameObject(gameObject, "InputField").GetComponent<InputField>();

        level_num.text = index.ToString();
        input.text = index.ToString();
    }

    public void endEdit(string value)
    {
        // An empty field or text that is not a number shows the index in force again.
        int index;
        if (!int.TryParse(value, out index))
        {
            input.text = current_index.ToString();
            return;
        }
        current_index = index;
        // The field shows changed_color only while the new number differs from the original one.
        input.GetComponent<Image>().color = (current_index != start_index) ? changed_color : default_color;
    }

}

public class SortLevels : MonoBehaviour
{
    public GameObject prefab;

    public string package_name = "extra1";
    public string new_package_name = "pack1";

    public List<DebugSortButton> buttons = new List<DebugSortButton>();

    void Start()
    {

        // Copies share the prefab's parent and are numbered 1 to 150; the prefab itself is then
        // hidden.
        for (int i = 0; i < 150; i++)
        {
            DebugSortButton button = Instantiate(prefab, prefab.transform.parent).GetComponent<DebugSortButton>();
            
            button.setIndex(i + 1);

            buttons.Add(button);
        }

        prefab.SetActive(false);
    }

    public void saveNewPackage()
    {
        // Files live in a debug_levels folder inside the folder above Application.dataPath.
        string default_path = Directory.GetParent(Application.dataPath).ToString();
        default_path = Path.Combine(default_path, "debug_levels");

        string path = Path.Combine(default_path, package_name);

        string new_path = Path.Combine(default_path, new_package_name + "_sorted");
        Directory.CreateDirectory(new_path);
        // An earlier save's files are removed, so only a repeated new index meets an existing file.
        foreach (string old_file in Directory.GetFiles(new_path, new_package_name + "_level*.xml"))
            File.Delete(old_file);

        for (int i = 0; i < 150; i++)
        {
            // Example with the default names: a row with start_index 3 and current_index 7 copies
            // extra1_level3.xml to pack1_level7.xml.
            string previose_name = package_name+"_level" + buttons[i].start_index + ".xml";
            string new_name = new_package_name + "_level" + buttons[i].current_index + ".xml";

            File.Copy(Path.Combine(path, previose_name), Path.Combine(new_path, new_name));
        }

        print("save");
    }
}
