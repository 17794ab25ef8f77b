/*
 * Holds a fixed catalog of six level packs and ties each one to profile storage, where per-pack
 * stars, completed-level counts and purchase flags live under keys built from the pack name. Each
 * level's result is stored as record * 10 + stars, with -1 meaning never finished.
 * updateLevelRecord writes these results, and configLevelsList reads them to color, star and lock
 * the menu's level buttons. A pack that is neither free nor purchased exposes only its first five
 * levels. buyPackage sends its market key to Purchaser, and purchaseSuccess marks the pack owned
 * and redraws the list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelPack {


    private string pack_name;
    private float money_price = 1.99f;
    private int star_price;
    private int levels_count = 150;
    private bool free;
    int free_levels_limit = 5;
    private string market_key = string.Empty;
    /// <summary>
    /// Every pack keeps the default 150 levels and 1.99 price; the first three are free, and the
    /// others carry a market key and a star price of 200, 400 or 800.
    /// </summary>
    public static List<LevelPack> packages = new List<LevelPack>() {
        new LevelPack{ pack_name = "pack1" , free = true },
        new LevelPack{ pack_name = "pack2", free = true},
        new LevelPack{ pack_name = "pack3", free = true},
        new LevelPack{ pack_name = "pack4", market_key = "hardpack1", free = false, star_price = 200},
        new LevelPack{ pack_name = "pack5", market_key = "hardpack2", free = false, star_price = 400},
        new LevelPack{ pack_name = "pack6", market_key = "extrapack1", free = false, star_price = 800},
    };
    public string Name { get { return pack_name; }  }
    public string Title { get { return StringDictionary.getTextByKey(pack_name+"_title");} }
    public string Description { get { return StringDictionary.getTextByKey(pack_name+"_description");}}
    public string Key { get { return market_key;} }
    public int LevelsCount
    {
        get
        {
            return levels_count;
        }
    }
    public int AvailableLevelsCount
    {
        get
        {
            // Free or purchased packs expose all 150 levels, others only free_levels_limit, that
            // is 5.
            return (free || Purchased) ? levels_count : free_levels_limit;
        }
    }
    public int Stars
    {
        get
        {
            return ProfileManager.getProperty(pack_name+"_stars", 0 );
            
        }
        set
        {
            ProfileManager.setProperty(pack_name + "_stars", value);
        }
    }
    public int CompleteLevels
    {
        get
        {
            return ProfileManager.getProperty(pack_name + "_complete", 0);

        }
        set
        {
            ProfileManager.setProperty(pack_name+"_complete" , value);
        }
    }
    public bool Purchased {
        // Any stored nonzero value counts as purchased; the setter writes 1 or 0 and saves the
        // profile at once, unlike Stars and CompleteLevels, whose writes wait for a later
        // saveProfile.
        get { return ProfileManager.getProperty(pack_name+"_purchased", 0) != 0; }
        set
        {
            ProfileManager.setProperty(pack_name + "_purchased", (value ? 1 : 0));
            ProfileManager.saveProfile();
        }
    }

    public static LevelPack getPackage( string _pack_name)
    {
        // Returns null when no pack has that name.
        return packages.Find(p => p.pack_name == _pack_name);
    }
    public static void buyPackage(string _pack_name )
    {
        LevelPack pack = getPackage(_pack_name);
        // Free or already owned packs never reach the store.
        if (pack.free || pack.Purchased) return;
        Purchaser.buyLevelPack(pack.market_key);
    }
    public static void purchaseSuccess(LevelPack _pack)
    {
        // Setting Purchased persists the flag before the visible level list is rebuilt.
        _pack.Purchased = true;
        MainMenuScene.updateLevelsList(_pack.Name);
    }
    public static void configLevelsList(LevelButton[] level_buttons, int current_stars, string pack_name , GameObject buy_pack_panel)
    {
        LevelPack current_package = LevelPack.getPackage(pack_name);
        if (current_package == null) return;
        // A locked pack is unlocked at no cost once the collected stars reach its star price, so
        // 450 stars opens the 200 and 400 packs; free packs have a star price of 0, so they are
        // flagged purchased on first opening.
        if(!current_package.Purchased && current_package.star_price <= current_stars )
        {
            current_package.Purchased = true;//try to effortless purchase
        }
        bool purchased = current_package.free || current_package.Purchased;
        bool need_for_purchase = false;
        // Colors are taken from the first button, so the array must not be empty.
        Color standard_color = level_buttons[0].standard_color;
        Color complete_color = level_buttons[0].complete_color;
        for (int i = 0; i < level_buttons.Length; i++)
        {

            // Buttons are named Level_n, so this key matches the one updateLevelRecord writes; %
            // 10 keeps the star count, so 253 gives 3, while a missing record stays -1 and marks
            // the level unfinished.
            int record =  ProfileManager.getProperty(pack_name + "_" + level_buttons[i].name + "_record" , -1  )%10;
            level_buttons[i].main_image.color = (record < 0) ? standard_color : complete_color ;
            for(int s = 0, l = level_buttons[i].stars.Count; s < l; ++s)
            {
                // With 2 stars, stars 0 and 1 are shown and the rest hidden.
                level_buttons[i].stars[s].enabled = s < record;
            }
            level_buttons[i].check.enabled = (record >= 0);
            // Indexes 0 to 4 stay playable in a locked pack; every later button is disabled and
            // shows the lock.
            if ( !purchased && i >= current_package.free_levels_limit)
            {
                level_buttons[i].lock_img.enabled = true;
                level_buttons[i].GetComponent<Button>().interactable = false;
                level_buttons[i].main_text.enabled = false;
                need_for_purchase = true;
            }
            else
            {
                level_buttons[i].lock_img.enabled = false;
                level_buttons[i].GetComponent<Button>().interactable = true;
                level_buttons[i].main_text.enabled = true;
            }
        }
        // The buy panel appears only when at least one button was locked.
        buy_pack_panel.SetActive(need_for_purchase);
        if (need_for_purchase)
        {
            CommonIncludes.getChildGameObject( buy_pack_panel , "count").GetComponent<Text>().text = current_package.star_price.ToString();
            CommonIncludes.getChildGameObject( buy_pack_panel , "price").GetComponent<Text>().text = current_package.money_price.ToString() + "$";
        }
    }
    public static void updateLevelRecord(string pack_name, int level_number, int record, int stars)
    {
        LevelPack current_pack = packages.Find(p => p.pack_name == pack_name);
        
        // A saved record of 25 with 3 stars is stored as 253.
        int old_record = ProfileManager.getProperty(pack_name+"_Level_" + level_number + "_record", -1);
        if (current_pack != null)
        {
            if (old_record == -1)
            {
                // A -1 record means the level was never finished, so this run is its first
                // completion.
                current_pack.CompleteLevels += 1; //now new level complete
            }
            if (old_record % 10 < stars)
            {
                // Only the gain is added: going from 2 stars to 3 adds 1, while a first finish
                // adds all its stars because -1 % 10 is -1.
                current_pack.Stars += ( old_record== -1) ? stars : (stars - old_record % 10);
            }
        }
        // Integer division of -1 gives 0, so a first result is always stored; after that, a result
        // is kept only when its record value is lower than the saved one.
        if(old_record/10 == 0 || old_record/10 > record)
        {
            ProfileManager.setProperty(pack_name + "_Level_" + level_number + "_record", record * 10 + stars );
        }
        ProfileManager.saveProfile();
    }
}
