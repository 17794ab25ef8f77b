/*
 * Runs one level scene. It loads the level's figure collection, counts moves against a star
 * budget, marks each lamp color as lit or not, and shows the result panel once all are lit. It
 * also handles scene navigation, the hint counter and store panel, and debug tools. The debug
 * tools record figure moves and write the current board and steps back to XML. `LampSocket` and
 * the rest of the game report into it through the static `Instance`, set in `Awake`, via
 * `enableLamp` and `addMove`.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class LevelController : MonoBehaviour
{
	public FigureCollection figure_collection { get; private set; }

	public static LevelController Instance;

	public Text level_text; 
	public Text record_text;
	public GameObject moves_holder;
	public List<Image> stars;

	public GameObject black_panel;

	Text moves_text;
	/// <summary>
	/// The move budget for the current star level. `addMove` raises it when a star is lost.
	/// </summary>
	int max_moves = 1;
	int gold_moves; 
	int current_moves;
	int hint_count;

	public Figure current_figure;
	/// <summary>
	/// Maps each lamp socket's color type to whether its lamp is lit. The level is complete when
	/// every value is true.
	/// </summary>
	Dictionary<string, bool> lamps; 
	public bool level_complete { get; private set; }
	int current_stars = 3;

	public GameObject result_panel;
	public GameObject store_panel;
	public GameObject market_products_holder;
	public Button market_button_prefab;

	public Text hint_text;
	public Text market_hint_text;

	List<FigureConfig> debug_steps;

	/// <summary>
	/// Sets the singleton and loads the level. Without a `GameController`, it reads a debug file
	/// chosen by the debug fields at the end of the class.
	/// </summary>
	void Awake() {
		Instance = this;
		level_complete = false;
		if (GameController.Instance) {
			string current_package = GameController.Instance.current_package;
			figure_collection = FigureCollection.Load(current_package + "/" + current_package + "_level" + GameController.Instance.current_level);
		} else {
			string file_name = DEBUG_MODE ? "debug_file.xml" : debug_package_name + "_level" + debug_level_number + ".xml";
			figure_collection = FigureCollection.loadFromDebugFile(file_name, DEBUG_MODE ? string.Empty : debug_package_name); 
		}
		debug_steps = new List<FigureConfig>();
	}

	void Start() {
		StartCoroutine(CommonIncludes.showBlackPanel(black_panel, 1));

		level_text.text = StringDictionary.getTextWithParameter("CurrentLevel", GameController.Instance.current_level);
		// The stored record is divided by 10 before display, so a stored 120 shows as 12. A value
		// of 0 shows as "-".
		int record = ProfileManager.getProperty(GameController.Instance.current_package + "_Level_" + GameController.Instance.current_level + "_record", 0) / 10;
		string record_str = record <= 0 ? "-" : record.ToString();
		record_text.text = StringDictionary.getTextWithParameter("Record", record_str);
		//стандартный путь может выбрать случайные фигуры, поэтому мы считаем, что стандартная длина пути = 1 + кол-во необходимых ходов
		gold_moves = max_moves = figure_collection.Steps.Count + 1;

		moves_text = moves_holder.getChildGameObject("moves_count").GetComponent<Text>();
		moves_text.text = current_moves.ToString();
		moves_holder.getChildGameObject("moves_max").GetComponent<Text>().text = gold_moves.ToString();
		showStars(current_stars);

		lamps = new Dictionary<string, bool>();
		foreach (LampSocketConfig lsc in figure_collection.LampSockets) {
			// `Dictionary.Add` throws on a repeated key, so two sockets with the same `Type`
			// cannot both be registered.
			lamps.Add(lsc.Type, false);
		}

		//Загрузка маркетной кнопки
		foreach (var prod in MarketProduct.products) {
			var current_button = Instantiate(market_button_prefab, market_products_holder.transform);
			current_button.gameObject.getChildGameObject("title").GetComponent<Text>().text = prod.Title;
			current_button.gameObject.getChildGameObject("description").GetComponent<Text>().text = prod.Description;
			current_button.gameObject.getChildGameObject("price").GetComponent<Text>().text = prod.Price;
			if (prod.hasMarker()) {
				var star = current_button.gameObject.getChildGameObject("star");
				star.GetComponentInChildren<Text>().text = prod.getMarkerString();
				star.SetActive(true);
			}
			current_button.onClick.AddListener(() => prod.productButtonPress());
		}

		updateHints();
	}

	/// <summary>
	/// Plays the fall animation on every star at index `_count` or above that is still enabled.
	/// `showStars(2)` drops the third star.
	/// </summary>
	void showStars(int _count) {
		for (int i = 0; i < stars.Count; i++) {
			if (i >= _count && stars[i].GetComponent<Image>().enabled) {
				stars[i].GetComponent<Animator>().Play("gameplay_starfall");
			} 
		}
	}

	public void updateHints() {
		hint_count = ProfileManager.getProperty("hint_count", 0);
		hint_text.text = hint_count > 0 ? hint_count.ToString() : StringDictionary.getTextByKey("Buy");
		market_hint_text.text = StringDictionary.getTextWithParameter("current_hints", hint_count);
	}

	/// <summary>
	/// Moving the same figure again in a row is not counted as a new move.
	/// </summary>
	public void addMove(Figure _figure) { 
		if (current_figure == _figure) {
			return;
		}
		current_figure = _figure;
		current_moves++;
		// With `max_moves` 6, move 7 drops to 2 stars and raises the budget to 9. Move 10 drops to
		// 1 star with a budget of 12, and move 13 drops to 0 stars. After that, no more stars are
		// lost.
		if (current_moves > max_moves && current_stars > 0) {
			current_stars--;
			if (current_stars > 0) {
				max_moves += 3;
			}
			showStars(current_stars);
			moves_text.color = CommonIncludes.ConvertColor(255, 100, 100, 255);
		}
		moves_text.text = current_moves.ToString();
	}

	void Update() {
		if (!level_complete && updateLevelTask()) {
			setLevelComplete();
		}

		// Exponential moving average of the frame time: each frame closes 10 % of the gap to the
		// newest value.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	public void enableLamp(string _color, bool _b) {
		lamps[_color] = _b;
	}

	/// <summary>
	/// With no lamp sockets, the loop has nothing to reject, so the level counts as complete on the
	/// first frame.
	/// </summary>
	bool updateLevelTask() { 
		foreach (var lamp in lamps) {
			if (!lamp.Value) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Locks all board input and plays the win animations on every socket. After 1.5 s it fills in
	/// the result panel and saves the record.
	/// </summary>
	void setLevelComplete() {
		level_complete = true;
		//Когда выиграл, отключаем объекты на поле
		GameZone.Instance.disableFiguresCollider(true);
		GameZone.Instance.disableSocketsCollider(true);
		GameZone.Instance.setCurrentSocket((LampSocket)null);
		CellController.Instance.disableAllCells(true);

		//Анимация победы
		GameZone.Instance.sockets.ForEach(s => s.showReadyAnim());
		GameZone.Instance.sockets.ForEach(s => s.showScaleAnim());

		StartCoroutine(CommonIncludes.doAfterSeconds(1.5f, delegate {
			SoundManager.play(SoundManager.instance.default_level_win);
			result_panel.SetActive(true);
			StartCoroutine(CommonIncludes.updateBoundScale(
				new Vector3(0.5f, 0.5f, 0.5f), 
				new Vector3(1, 1, 1), 
				0.3f, result_panel.transform.Find("bg").gameObject, false));
			StartCoroutine(CommonIncludes.universalTimeLerp(0f, 160f, 0.5f, alpfa => { 
				result_panel.GetComponent<Image>().color = new Color(0f, 0f, 0f, alpfa / 255f);
			}));
			int record = ProfileManager.getProperty(GameController.Instance.current_package + "_Level_" + GameController.Instance.current_level + "_record", 0) / 10;
			string record_str = current_moves.ToString();
			// The earlier record is shown as the best and the "new record" text is hidden only
			// when it exists and is no worse than this result.
			if (record > 0 && record <= current_moves) {
				result_panel.getChildGameObject("new_record_text").SetActive(false);
				record_str = record.ToString();
			} 
			result_panel.getChildGameObject("cleared_count").GetComponent<Text>().text = current_moves.ToString();
			result_panel.getChildGameObject("best_count").GetComponent<Text>().text = record_str;

			result_panel.getChildGameObject("title").GetComponent<Text>().text = StringDictionary.getTextByKey("Result" + current_stars);

			for (int i = 1; i <= 3; i++) {
				if (i <= current_stars) {
					GameObject single_star = result_panel.getChildGameObject("star" + i);
					// Earned stars appear one after another, 0.35 s apart.
					StartCoroutine(CommonIncludes.doAfterSeconds(0.35f * (i - 1), delegate {
						single_star.SetActive(true);
						single_star.GetComponent<Animator>().Play("starfall");
					}));
				}
			}

			LevelPack.updateLevelRecord(GameController.Instance.current_package, GameController.Instance.current_level, current_moves, current_stars);
		}));
	}
		
	/// <summary>
	/// Reloads the current scene, so the level restarts from its file with all counters reset.
	/// </summary>
	public void restartGame(bool add_market_transition = true) {
		if (add_market_transition) {
			AdMarket.nextSceneTransition();
		}
		SoundManager.play(SoundManager.instance.default_button_click);
		SceneManager.LoadScene(Application.loadedLevel);
	}

	public void goToMainMenu() {
		//Ад должен показываться либо при нажатии на след. уровень, либо на рестарт, либо на главное меню
		StopAllCoroutines();//Если уровень еще не сгенерирован, нужно закрыть процесс показа уровня
		AdMarket.nextSceneTransition();
		SoundManager.play(SoundManager.instance.default_button_click);
		StartCoroutine(CommonIncludes.showBlackPanel(black_panel, 0.25f, true));
		StartCoroutine(CommonIncludes.doAfterSeconds(0.25f, delegate {
			SceneManager.LoadScene("MainMenu_" + CommonIncludes.getThemeString(GameController.Instance.theme));
		}));
	}

	public void startPrevLevel() {
		SoundManager.play(SoundManager.instance.default_button_click);
		if (GameController.Instance.current_level > 1) {
			GameController.Instance.current_level--;
			AdMarket.nextSceneTransition();
			SceneManager.LoadScene(Application.loadedLevel);
		}
	}

	/// <summary>
	/// Past the last available level in the package, this returns to the main menu instead.
	/// </summary>
	public void startNextLevel() {
		SoundManager.play(SoundManager.instance.default_button_click);
		if (GameController.Instance.current_level < LevelPack.getPackage(GameController.Instance.current_package).AvailableLevelsCount) {
			GameController.Instance.current_level++;
			AdMarket.nextSceneTransition();
			SceneManager.LoadScene(Application.loadedLevel);
		} else {
			goToMainMenu();
		}
	}

	/// <summary>
	/// A hint is spent and the profile saved only when `HelpHint` actually starts one. With no
	/// hints left, the store opens instead.
	/// </summary>
	public void showHelpHint() {
		SoundManager.play(SoundManager.instance.default_button_click);
		if (level_complete) {
			return;
		}
		if (hint_count > 0) {
			if (HelpHint.Instance.startShowHint()) {
				hint_count--;
				ProfileManager.setProperty("hint_count", hint_count);
				ProfileManager.saveProfile();
			}
		} else {
			showStorePanel(true);
		}
	}

	/// <summary>
	/// Board colliders stay off while the store is open. The call is ignored after a win or while a
	/// hint is running.
	/// </summary>
	public void showStorePanel(bool b) {
		if (level_complete) {
			return;
		}
		if (HelpHint.Instance.hint_enabled) {
			return;
		}
		GameZone.Instance.disableFiguresCollider(b);
		GameZone.Instance.disableSocketsCollider(b);
		store_panel.SetActive(b);
	}

	/// <summary>
	/// The first recorded step after load wipes `debug_steps`, so recording starts fresh once per
	/// scene.
	/// </summary>
	bool clear_first_step = false;
	public void addStepToCollection(string _name, int _x, int _y) {
		//Если началась подсказка, прекращаем добавлять шаги
		if (HelpHint.Instance.hint_enabled) {
			return;
		}
		//Если первый шаг не сброшен, то обнуляем коллекцию шагов
		if (!clear_first_step) {
			clear_first_step = true;
			debug_steps.Clear();
		}
		debug_steps.Add(new FigureConfig(string.Empty, _name, _x, _y));
	}

	/// <summary>
	/// Rebuilds the collection's figures and lamp sockets from what is in the scene. Each item is
	/// snapped to its nearest cell, and the figures are numbered "F1", "F2" and so on.
	/// </summary>
	void configDebugFigures() {
		int counter = 1;
		//Удаляем элементы коллекции, чтобы их потом добавить из расчета на сохраняемую сцену
		figure_collection.Figures.Clear();
		foreach (GameObject fig_obj in GameObject.FindGameObjectsWithTag("bound")) {
			if (fig_obj.GetComponent<Figure>()) {
				// The figure type is the object's name cut at a space or "(Clone)", so
				// "Square(Clone)" becomes "Square".
				string f_name = fig_obj.name.Split(new string[]{" ", "(Clone)"}, System.StringSplitOptions.RemoveEmptyEntries)[0];
				Vector2 c = CellController.Instance.getNearCell(fig_obj.transform.position).getCoordinates();
				figure_collection.Figures.Add(new FigureConfig(f_name, "F"+counter, (int)c.x, (int)c.y));
				counter++;
			}
		}

		figure_collection.LampSockets.Clear();
		foreach (LampSocket sock in GameZone.Instance.sockets) {
			LampSocketConfig lsc = new LampSocketConfig();
			lsc.Type = sock.color;
			Vector2 pair_socket_coords = CellController.Instance.getNearCell(sock.transform.position).getCoordinates();
			Vector2 pair_lamp_coords = CellController.Instance.getNearCell(sock.lamp.transform.position).getCoordinates();
			lsc.LampConfig = new FigureConfig() { X = (int)pair_lamp_coords.x, Y = (int)pair_lamp_coords.y };
			lsc.SocketConfig = new FigureConfig() { X = (int)pair_socket_coords.x, Y = (int)pair_socket_coords.y };

			figure_collection.LampSockets.Add(lsc);
		}

		figure_collection.Desk_size = CellController.Instance.desk_size;
	}

	/// <summary>
	/// Captures the scene into the collection before writing, so the file matches the board as it
	/// stands.
	/// </summary>
	public void saveFigureCollection(bool to_common_file) {
		configDebugFigures(); 
		string file_name = to_common_file ? "debug_file.xml" : debug_package_name + "_level" + debug_level_number + ".xml";
		figure_collection.SaveToDebugFile(file_name);
	}

	public void saveStepsCollection(bool to_common_file) {
		// The list is shared by reference, so steps added later also appear in the collection; once
		// shared, clearing it would empty the recorded steps.
		if (figure_collection.Steps != debug_steps)
			figure_collection.Steps.Clear();
		figure_collection.Steps = debug_steps;
		string file_name = to_common_file ? "debug_file.xml" : debug_package_name + "_level" + debug_level_number + ".xml";
		figure_collection.SaveToDebugFile(file_name);
	}

	/// <summary>
	/// Used when no `GameController` exists and by the save methods. `DEBUG_MODE` selects
	/// "debug_file.xml", and otherwise the file is named `package_levelN.xml`.
	/// </summary>
	public int debug_level_number = 1;
	public string debug_package_name = "extra5";
	public bool DEBUG_MODE = true;

	public Text fps_text;
	float deltaTime = 0.0f;
}
