/*
 * Builds every scene and prefab in code. register maps each scene name to a builder delegate and
 * builds the shared prefabs, keeping four in static fields for the builders and adding blocks,
 * sockets and lamps to Resources so scripts can load them by name. Each builder creates root
 * objects through small helpers such as node, ui, text and sprite, then hands what it made to the
 * scene's scripts through their public fields. Themed menu and gameplay scenes share one builder
 * per kind, and LevelEditor reuses the gameplay builder with the generators added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes and prefabs that the editor held, built in code: each holds the objects, children
/// and names that its scripts look up, and nothing else. Art is blank: plain colours.
/// </summary>
static class Scenes
{
    /// <summary>
    /// The three themes give three MainMenu_ and three GamePlay_ scene names, and also name the
    /// theme texts in the settings panel, each shown as its %name% key.
    /// </summary>
    static readonly string[] themes = { "metal", "wood", "paper" };
    /// <summary>
    /// Its keys name the socket and lamp prefabs, e.g. socket_red and lamp_red, and its values
    /// colour them.
    /// </summary>
    static readonly Dictionary<string, Color> colours = new Dictionary<string, Color> {
        { "red", Color.red }, { "blue", Color.blue }, { "green", Color.green }, { "yellow", Color.yellow } };

    /// <summary>
    /// Set by register and read by the scene builders; a builder run before register would find
    /// them null.
    /// </summary>
    static GameObject cell_prefab, letter_prefab, pack_button_prefab, market_button_prefab;

    public static void register()
    {
        SceneManager.addScene("Loading", loading);
        foreach (var theme in themes)
            SceneManager.addScene("MainMenu_" + theme, mainMenu);
        foreach (var theme in themes)
            SceneManager.addScene("GamePlay_" + theme, () => gamePlay(false));
        SceneManager.addScene("LevelEditor", () => gamePlay(true));
        SceneManager.addScene("SortLevels", sortLevels);

        cell_prefab = Engine.buildAsset(cell);
        letter_prefab = Engine.buildAsset(() => ui("Letter", null, 0, 0, typeof(Text), typeof(Outline)));
        pack_button_prefab = Engine.buildAsset(packButton);
        market_button_prefab = Engine.buildAsset(marketButton);
        // Each block shape is registered under three prefixes, the empty one giving bare names
        // such as block_H_3 that the editor loads. Each pass's lambdas capture that pass's prefix,
        // since a foreach variable is fresh per iteration.
        foreach (var prefix in new[] { "", "wood_", "paper_" })
        {
            // H blocks lie along x and V_1 blocks along y; the last number is the length in cells.
            Resources.addPrefab(Engine.buildAsset(() => block(prefix + "block_H_2", true, 2)));
            Resources.addPrefab(Engine.buildAsset(() => block(prefix + "block_H_3", true, 3)));
            Resources.addPrefab(Engine.buildAsset(() => block(prefix + "block_V_1_2", false, 2)));
            Resources.addPrefab(Engine.buildAsset(() => block(prefix + "block_V_1_3", false, 3)));
        }
        foreach (var colour in colours.Keys)
        {
            // One socket and one lamp per colour: eight prefabs from the four colours.
            Resources.addPrefab(Engine.buildAsset(() => socket(colour)));
            Resources.addPrefab(Engine.buildAsset(() => lamp(colour)));
        }
    }

    // ---- building blocks ----

    static GameObject node(string name, Transform parent, float x = 0, float y = 0, params Type[] types)
    {
        // The base of every helper: a named object with the given components, placed under parent,
        // or at the root when parent is null.
        var go = new GameObject(name, types);
        // SetParent with false keeps local values, so x and y below are in the parent's space; z
        // is always 0.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GameObject ui(string name, Transform parent, float x = 0, float y = 0, params Type[] types) =>
        node(name, parent, x, y, types.Prepend(typeof(RectTransform)).ToArray());

    static Text text(string name, Transform parent, string value, float x = 0, float y = 0)
    {
        var text = ui(name, parent, x, y, typeof(Text)).GetComponent<Text>();
        text.text = value;
        return text;
    }

    static Text shiftText(string name, Transform parent, string value)
    {
        var text = Scenes.text(name, parent, value, 0, 200);
        text.gameObject.AddComponent<TextShift>();
        return text;
    }

    static Image image(string name, Transform parent, Color color, float x = 0, float y = 0)
    {
        var image = ui(name, parent, x, y, typeof(Image)).GetComponent<Image>();
        image.color = color;
        return image;
    }

    static GameObject panel(string name, Transform parent, bool active)
    {
        var panel = image(name, parent, new Color(0.2f, 0.2f, 0.3f)).gameObject;
        panel.SetActive(active);
        return panel;
    }

    /// <summary>A sprite centred on a one-unit square whose pivot is its top left corner.</summary>
    static GameObject sprite(string name, Transform parent, Color color)
    {
        // The offset (0.5, -0.5) puts the sprite's centre half a unit right and down, so it fills
        // the square below and right of the parent's origin, the pivot that positions cells and
        // figures.
        var go = node(name, parent, 0.5f, -0.5f, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().color = color;
        return go;
    }

    static BoxCollider2D square(GameObject go, string tag)
    {
        go.tag = tag;
        var box = go.AddComponent<BoxCollider2D>();
        // The same offset as sprite keeps the collider over the drawn square.
        box.offset = new Vector2(0.5f, -0.5f);
        return box;
    }

    static Animator starAnimator(GameObject star)
    {
        var animator = star.AddComponent<Animator>();
        animator.behaviours.Add(new AnimationRandomSpeed { minSpeed = 0.8f, maxSpeed = 1.2f });
        return animator;
    }

    static AudioClip clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// node places the camera at (x, y, 0); the second assignment moves it to z -10, off the z 0
    /// plane every other object is built on.
    /// </summary>
    static void camera(float x, float y) => node("Main Camera", null, x, y, typeof(Camera)).transform.localPosition = new Vector3(x, y, -10);

    static void gameController() => node("GameController", null).AddComponent<GameController>();

    static void stringDictionary() => node("StringDictionary", null).AddComponent<StringDictionary>();

    static void soundManager()
    {
        var sound = node("SoundManager", null, 0, 0, typeof(AudioSource)).AddComponent<SoundManager>();
        sound.default_button_click = clip("button_click");
        sound.default_level_win = clip("level_win");
        sound.default_figure = clip("figure");
        sound.default_lightup = clip("lightup");
    }

    // ---- prefabs ----

    static GameObject cell()
    {
        // Cells are tagged cell, while blocks, sockets, lamps and walls are tagged bound.
        var cell = node("cell", null);
        square(cell, "cell");
        cell.AddComponent<Cell>();
        // mark starts hidden; CellController.markCells finds it by the name mark and shows it over
        // the cells a figure would cover.
        sprite("image", cell.transform, new Color(0.85f, 0.85f, 0.85f));
        sprite("bound", cell.transform, new Color(0, 0, 0, 0));
        sprite("mark", cell.transform, new Color(0.5f, 1, 0.5f)).SetActive(false);
        return cell;
    }

    static GameObject block(string name, bool horizontal, int length)
    {
        var block = node(name, null);
        square(block, "bound");
        var figure = block.AddComponent<Figure>();
        // width and height are in cells: block_H_3 is 3 by 1, block_V_1_2 is 1 by 2.
        figure.width = horizontal ? length : 1;
        figure.height = horizontal ? 1 : length;
        // Offsets from the block's first cell: horizontal length 3 gives (0,0), (1,0), (2,0),
        // vertical gives (0,0), (0,1), (0,2). CellController adds them to a position to free, mark
        // or test the covered cells.
        figure.cell_map = Enumerable.Range(0, length).Select(i => horizontal ? new Vector2(i, 0) : new Vector2(0, i)).ToList();
        var move = block.AddComponent<Move>();
        // Set from the same flag as width and height, so shape and move type agree.
        move.move_type = horizontal ? MOVE_TYPE.MOVE_TYPE_HORIZONTAL : MOVE_TYPE.MOVE_TYPE_VERTICAL;
        // Rays start from the centre of the block's first cell, the cell that names its position.
        move.raycast_points = new List<GameObject> {
            node("ray_point", block.transform, horizontal ? 0.5f / length : 0.5f, horizontal ? -0.5f : -0.5f / length) };
        // The sprites fill one unit square; the ray point above sits 0.5/length along the axis,
        // e.g. 1/6 for length 3, the centre of the first of three equal parts of that square.
        sprite("image", block.transform, new Color(0.6f, 0.45f, 0.3f));
        sprite("bound", block.transform, Color.white);
        sprite("arrows", block.transform, Color.white);
        return block;
    }

    static GameObject socket(string colour)
    {
        // The socket's LineRenderer takes the socket colour at both ends.
        var socket = node("socket_" + colour, null, 0, 0, typeof(LineRenderer));
        square(socket, "bound");
        var line = socket.GetComponent<LineRenderer>();
        line.startColor = line.endColor = colours[colour];
        var lamp_socket = socket.AddComponent<LampSocket>();
        lamp_socket.body_image = sprite("body", socket.transform, colours[colour]);
        lamp_socket.ready_color = Color.white;
        sprite("mid", socket.transform, colours[colour]);
        return socket;
    }

    static GameObject lamp(string colour)
    {
        var lamp = node("lamp_" + colour, null);
        square(lamp, "bound");
        var component = lamp.AddComponent<Lamp>();
        component.body_image = sprite("lamp", lamp.transform, Color.white);
        component.default_color = new Color(0.63f, 0.63f, 0.63f);
        component.ready_color = colours[colour];
        // The light sprite starts with its renderer disabled; Lamp gets a grey default_color and
        // the socket colour as ready_color.
        sprite("light", lamp.transform, colours[colour]).GetComponent<SpriteRenderer>().enabled = false;
        sprite("shadow", lamp.transform, Color.black);
        return lamp;
    }

    static GameObject packButton()
    {
        var button = ui("PackButton", null, 0, 0, typeof(Image), typeof(Button));
        text("title", button.transform, "");
        text("description", button.transform, "");
        text("complete_text", button.transform, "");
        // stars_text sits under star_image rather than directly on the button.
        text("stars_text", image("star_image", button.transform, Color.yellow).transform, "");
        return button;
    }

    static GameObject marketButton()
    {
        var button = ui("MarketButton", null, 0, 0, typeof(Image), typeof(Button));
        text("title", button.transform, "");
        text("description", button.transform, "");
        text("price", button.transform, "");
        var star = image("star", button.transform, Color.yellow).gameObject;
        text("marker", star.transform, "");
        star.SetActive(false);
        return button;
    }

    // ---- scenes ----

    static void loading()
    {
        // Only Loading and LevelEditor build GameController, StringDictionary and SoundManager.
        var canvas = ui("Canvas", null, 0, 0, typeof(Canvas));
        var holder = ui("LoadingText", canvas.transform, 0, 0, typeof(ContentSizeFitter), typeof(HorizontalLayoutGroup));
        gameController();
        stringDictionary();
        soundManager();
        var loading = node("LoadingScene", null).AddComponent<LoadingScene>();
        loading.text_holder = holder.transform;
        loading.text_prefab = letter_prefab.GetComponent<Text>();
    }

    static void mainMenu()
    {
        camera(0, 0);
        // Two lamps, at x -2 and 2 (i * 4 - 2), each with a two-point line from y 6 down to y 4
        // and a translucent light child.
        for (int i = 0; i < 2; i++)
        {
            var lamp = node("MenuLamp", null, i * 4 - 2, 4, typeof(LineRenderer));
            var line = lamp.GetComponent<LineRenderer>();
            line.positionCount = 2;
            line.SetPosition(0, new Vector3(i * 4 - 2, 6, 0));
            line.SetPosition(1, new Vector3(i * 4 - 2, 4, 0));
            var menu_lamp = lamp.AddComponent<MainMenuLamps>();
            menu_lamp.from_color = Color.yellow;
            menu_lamp.to_color = Color.red;
            node("light", lamp.transform, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().color = new Color(1, 1, 0.6f, 0.3f);
        }
        node("Cube", null, 0, 5).AddComponent<SpinningCube>();

        var canvas = ui("Canvas", null, 0, 0, typeof(Canvas)).transform;
        // Only Packs starts active; Levels, Settings, Store and Tutorial start hidden.
        var packs = panel("Packs", canvas, true);
        shiftText("PacksTitle", packs.transform, "%Packs%");
        text("allstars_text", packs.transform, "", 0, 160);
        var packs_holder = ui("PacksHolder", packs.transform);

        var levels = panel("Levels", canvas, false);
        shiftText("Description", levels.transform, "");
        var scroll = ui("LevelsScroll", levels.transform).AddComponent<ScrollSnapRect>();
        var levels_holder = ui("LevelsHolder", scroll.transform);
        // The cast holds because ui gave the holder a RectTransform.
        scroll.content = (RectTransform)levels_holder.transform;
        // 150 buttons, five pages of thirty; levelButton places each by its index.
        for (int i = 0; i < 150; i++)
            levelButton(levels_holder.transform, i);
        var buy_pack = ui("BuyPack", levels.transform, 0, -250);
        text("BuyText", buy_pack.transform, "%BuyPack%");
        text("count", buy_pack.transform, "");
        text("price", buy_pack.transform, "");
        buy_pack.SetActive(false);

        var settings = panel("Settings", canvas, false);
        shiftText("SettingsTitle", settings.transform, "%Settings%");
        text("SoundText", settings.transform, "", 0, 100);
        image("SoundWave", settings.transform, Color.white, 100, 100);
        text("ThemeText", settings.transform, "", 0, 50);
        text("ResetText", settings.transform, "%ResetProgress%", 0, 0);
        text("Text", ui("BackButton", settings.transform, 0, -200).transform, "%Back%");
        var theme_panel = ui("ThemePanel", settings.transform);
        text("ChooseTheme", theme_panel.transform, "%ChooseTheme%", 0, 50);
        // One text per theme, 50 apart downward: metal at 0, wood at -50, paper at -100, inside
        // ThemePanel, which starts hidden.
        for (int i = 0; i < themes.Length; i++)
            text(themes[i], theme_panel.transform, "%" + themes[i] + "%", 0, -50 * i);
        theme_panel.SetActive(false);

        var store = panel("Store", canvas, false);
        shiftText("StoreTitle", store.transform, "%Store%");
        var hints = text("StoreHints", store.transform, "", 0, 150);
        var store_holder = ui("StoreHolder", store.transform);
        var restore = ui("RestoreButton", store.transform, 0, -200);
        text("Text", restore.transform, "%Restore%");

        var tutorial = panel("Tutorial", canvas, false);
        text("Text", tutorial.transform, "%Tutorial%");
        var black = image("BlackPanel", canvas, Color.black).gameObject;

        var menu = node("MainMenuScene", null).AddComponent<MainMenuScene>();
        // MainMenuScene receives the scene's objects through fields, Packs as current panel, and
        // the Button prefabs come from the pack and market prefabs built in register.
        menu.current_panel = packs;
        menu.all_panels = new List<GameObject> { packs, levels, settings, store };
        menu.level_buttons_holder = levels_holder;
        menu.packages_holder = packs_holder;
        menu.market_products_holder = store_holder;
        menu.package_button_prefab = pack_button_prefab.GetComponent<Button>();
        menu.market_button_prefab = market_button_prefab.GetComponent<Button>();
        menu.black_panel = black;
        menu.buy_pack_panel = buy_pack;
        menu.current_hits_text = hints;
        menu.restore_market_button = restore;
    }

    static void levelButton(Transform holder, int i)
    {
        // Thirty buttons a page in six rows of five: i = 37 gives page 1, row 1, column 2, so x =
        // 450 + 160 - 160 = 450 and y = 160 - 80 = 80. Pages lie 450 apart along x.
        int page = i / 30, row = i % 30 / 5, column = i % 5;
        var button = ui("LevelButton", holder, page * 450 + column * 80 - 160, 160 - row * 80, typeof(Image), typeof(Button));
        var level = button.AddComponent<LevelButton>();
        level.main_image = button.GetComponent<Image>();
        level.main_text = text("number", button.transform, "");
        level.lock_img = image("lock", button.transform, Color.black);
        level.check = image("check", button.transform, Color.green);
        // Stars at x -20, 0 and 20 (s * 20 - 40), 30 below the button centre.
        level.stars = Enumerable.Range(1, 3).Select(s => image("star" + s, button.transform, Color.yellow, s * 20 - 40, -30)).ToList();
    }

    static void gamePlay(bool editor)
    {
        // (3, -3) is the centre of the board, which runs from (0, 0) to (6, -6) with the default
        // desk_width of 6.
        camera(3, -3);
        var board = node("Board", null);
        var zone = board.AddComponent<GameZone>();
        // CellController builds its cells from cell_prefab under this same Board object and
        // reaches WavePath through GetComponent, so the three components must share it.
        board.AddComponent<CellController>().cell_prefab = cell_prefab.GetComponent<Cell>();
        board.AddComponent<WavePath>();
        // The three help sprites are children of the board; the finger circle and simple finger
        // start hidden.
        zone.help_arrow = node("HelpArrow", board.transform, 0, 0, typeof(SpriteRenderer));
        zone.finger_circle = node("FingerCircle", board.transform, 0, 0, typeof(SpriteRenderer));
        zone.simple_finger = node("SimpleFinger", board.transform, 0, 0, typeof(SpriteRenderer));
        zone.finger_circle.SetActive(false);
        zone.simple_finger.SetActive(false);
        // Walls round the board, which is CellController.desk_width wide from (0, 0) down and right.
        foreach (var (x, y, width, height) in new[] { (-0.5f, -3f, 1f, 8f), (6.5f, -3f, 1f, 8f), (3f, 0.5f, 8f, 1f), (3f, -6.5f, 8f, 1f) })
        {
            // Each tuple is a wall's centre and size: the left wall, centred at (-0.5, -3) and 1
            // by 8, covers x -1 to 0 and y -7 to 1, so the four walls enclose the 6 by 6 board
            // with a one-unit border.
            var wall = node("Wall", null, x, y, typeof(BoxCollider2D));
            wall.tag = "bound";
            wall.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
        }
        node("HelpHint", null).AddComponent<HelpHint>();

        var canvas = ui("Canvas", null, 0, 0, typeof(Canvas)).transform;
        var level = node("LevelController", null).AddComponent<LevelController>();
        level.level_text = text("LevelText", canvas, "", -150, 300);
        level.record_text = text("RecordText", canvas, "", 150, 300);
        level.moves_holder = ui("Moves", canvas, 0, 260);
        text("MovesLabel", level.moves_holder.transform, "%Moves%");
        text("moves_count", level.moves_holder.transform, "", 60);
        text("moves_max", level.moves_holder.transform, "", 100);
        // HUD stars at x -40, 0 and 40 (s * 40 - 80), y 220, each with a star animator.
        level.stars = Enumerable.Range(1, 3).Select(s => image("HudStar" + s, canvas, Color.yellow, s * 40 - 80, 220)).ToList();
        level.stars.ForEach(s => starAnimator(s.gameObject));
        level.hint_text = text("HintCount", ui("HintButton", canvas, 150, -300).transform, "");

        // A fully transparent panel whose white bg child holds the result texts and three hidden
        // stars at x -60, 0 and 60; the whole panel starts hidden.
        level.result_panel = image("ResultPanel", canvas, new Color(0, 0, 0, 0)).gameObject;
        var bg = image("bg", level.result_panel.transform, Color.white).transform;
        text("title", bg, "", 0, 150);
        text("new_record_text", bg, "%NewRecord%", 0, 100);
        text("ClearedLabel", bg, "%Cleared%", -60, 50);
        text("cleared_count", bg, "", 60, 50);
        text("BestLabel", bg, "%Best%", -60, 0);
        text("best_count", bg, "", 60, 0);
        for (int s = 1; s <= 3; s++)
        {
            var star = image("star" + s, bg, Color.yellow, s * 60 - 120, 200).gameObject;
            starAnimator(star);
            star.SetActive(false);
        }
        level.result_panel.SetActive(false);

        level.store_panel = panel("StorePanel", canvas, false);
        level.market_hint_text = text("StoreHints", level.store_panel.transform, "", 0, 150);
        level.market_products_holder = ui("StoreHolder", level.store_panel.transform);
        level.market_button_prefab = market_button_prefab.GetComponent<Button>();
        level.black_panel = image("BlackPanel", canvas, Color.black).gameObject;

        if (editor)
        {
            // Only LevelEditor gets the three generators.
            node("Stage1", null).AddComponent<Stage1_generation>();
            node("Stage2", null).AddComponent<Stage2_generation>();
            var stage3 = node("Stage3", null).AddComponent<Stage3_generation>();
            // The generators take the unprefixed block prefabs by name through Resources, so
            // register must have added them before this scene is built.
            stage3.figure_list = new List<Figure> { figure("block_H_3"), figure("block_V_1_3") };
            stage3.mini_figure_list = new List<Figure> { figure("block_H_2"), figure("block_V_1_2") };
            // After LevelController, so that its Awake finds no GameController and reads the debug file.
            gameController();
            stringDictionary();
            soundManager();
        }
    }

    static Figure figure(string name) => ((GameObject)Resources.Load(name)).GetComponent<Figure>();

    static void sortLevels()
    {
        var canvas = ui("Canvas", null, 0, 0, typeof(Canvas)).transform;
        // Row sits inside Rows on the canvas and is the template SortLevels receives as prefab.
        var row = ui("Row", ui("Rows", canvas).transform);
        var sort_button = row.AddComponent<DebugSortButton>();
        sort_button.default_color = Color.white;
        sort_button.changed_color = Color.yellow;
        text("Number", row.transform, "");
        ui("InputField", row.transform, 100, 0, typeof(Image), typeof(InputField));
        node("SortLevels", null).AddComponent<SortLevels>().prefab = row;
    }
}
