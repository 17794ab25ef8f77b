/*
 * Keeps one colored line from a socket to its lamp across grid cells, driven by mouse events and
 * by `GameZone` tracking which socket is being dragged. `cell_path` stores the line newest-first,
 * and its last entry is always the socket's own cell. `mouseOverCell` turns pointer movement into
 * path changes through `addCellToPath` and `removeCellFromPath`, then redraws the `LineRenderer`
 * from the path. The lamp lights when the path's head reaches the lamp cell. `config` must run
 * after `Awake`, which creates `cell_path`, and before any mouse handling.
 */
using UnityEngine;
using System.Collections.Generic;

public class LampSocket : MonoBehaviour {
	public GameObject body_image; 
	public Vector2 socket_cell_position { get; private set; }
	public Vector2 lamp_cell_position { get; private set; }
	public Vector2 current_cell_position;
	public string color { get; private set; } 
	/// <summary>
	/// Index 0 is the head, the cell the line most recently reached. The last element is the
	/// socket's own cell, added in `config`, and removal never takes it out.
	/// </summary>
	public List<Cell> cell_path;
	public Lamp lamp { get; private set; }

	public Color ready_color;
	GameObject mid_image;
	bool isMouseDown = false;

	LineRenderer line_rend;
	Vector3 tmp_line_point;
	bool tmp_point_enable = false;

	Coroutine scale_coroutine;

	void Awake() {
		cell_path = new List<Cell>();
	}

	/// <summary>
	/// Anchors the socket on its start cell, placed 2 units closer on z so it draws over the cell.
	/// It marks that cell occupied and colored, seeds `cell_path` with it, and spawns the matching
	/// lamp.
	/// </summary>
	public void config(Transform _parent, string _color, Vector2 socket_cell_pos, Vector2 lamp_cell_pos) {
		this.color = _color;
		var cs = CellController.Instance.cell_size;

		socket_cell_position = current_cell_position = socket_cell_pos;
		lamp_cell_position = lamp_cell_pos;

		Cell first_cell = CellController.Instance.getCell(socket_cell_position);
		var vt = first_cell.transform.localPosition;
		transform.parent = _parent;
		transform.localScale = new Vector3(cs.x, cs.y, 1f);
		transform.localPosition = vt - new Vector3(0, 0, 2);

		CellController.Instance.setCellFree(socket_cell_position, false);
		first_cell.setLineColor(this.color);

		cell_path.Add(first_cell);
		first_cell.hide(true);

		line_rend = GetComponent<LineRenderer>();

		// The lamp prefab is found by color, so a socket of color "red" needs a Resources asset
		// named "lamp_red".
		lamp = Instantiate((GameObject)Resources.Load("lamp_" + this.color)).GetComponent<Lamp>();
		lamp.config(_parent, _color, lamp_cell_pos);
		mid_image = transform.gameObject.getChildGameObject("mid");
	}

	public void removeSocket() {
		Destroy(lamp.gameObject);
		cell_path.Clear();
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Passing the second-to-last entry removes it and every newer cell, so only the socket cell is
	/// left.
	/// </summary>
	public void removeLine() {
		if (cell_path.Count > 1) {
			removeCellFromPath(cell_path[cell_path.Count - 2]);
		}
	}

	/// <summary>
	/// `b` set to true turns input off for the socket and every cell on its path.
	/// </summary>
	public void disableAll(bool b) {
		GetComponent<Collider2D>().enabled = !b;
		cell_path.ForEach(c => { 
			c.GetComponent<Collider2D>().enabled = !b; 
		});
	}

	void OnMouseDown() {
		removeLine();
		GameZone.Instance.setCurrentSocket(this);
		resetLineRendPoints();
	}

	void OnMouseUp() {
		GameZone.Instance.setCurrentSocket((LampSocket)null);
	}

	/// <summary>
	/// Dragging the pointer back onto the socket it started from clears that socket's line.
	/// </summary>
	void OnMouseEnter() {
		if (GameZone.Instance.current_socket == this) {
			removeLine();
		}
	}

	//b TRUE значит, что мы идем назад, следовательно, первая точка всегда совпадает с курсором
	bool addCellToPath(Cell _cell) {
		// Returns true only when the move shortened the path, that is, the pointer stepped back
		// onto an earlier cell. `mouseOverCell` then draws the pointer as an extra leading point.
		// In that case the cell is trimmed off without a redraw, since the caller redraws.
		if (_cell.getCoordinates() == socket_cell_position) {
			return false;
		}
		//Удаляем плитку, если был выбран предыдущий элемент
		if (cell_path.Count > 1 && cell_path[1] == _cell) {
			removeCellFromPath(cell_path[0], false);
			return true;
		} else if (cell_path.Count > 1 && cell_path[0] == _cell) {
			return false;
		}



		//Смотрим, занята ли ячейка данным сикетом
		if (_cell.getLineColor() == this.color) {
			// Landing on an earlier cell of this line cuts everything newer than it, so the line
			// retracts to that cell. Index 0 and the socket cell were handled above.
			int search_index = cell_path.IndexOf(_cell);
			if (search_index > 0 && search_index != cell_path.Count - 1) {
				removeCellFromPath(cell_path[search_index - 1], false);
				return true;
			}
		} else if (_cell.getLineColor() != string.Empty) {
			// A cell colored by another socket is given up by that socket first, so this line can
			// take it over.
			GameZone.Instance.removeCellFromSocket(_cell);
		}



		//Если дошли до лампочки, включаем ее и разворачиваем плитку лампочки в нужное положение 
		if (_cell.getCoordinates() == lamp_cell_position) {
			lamp.turnOn(true);
			lamp.rotate(cell_path[0].getCoordinates(), lamp_cell_position);
		} else if (lamp.light_enabled) {
			return false;
		}



		_cell.setLineColor(this.color);
		cell_path.Insert(0, _cell);
		current_cell_position = _cell.getCoordinates();

		return false;
	}

	/// <summary>
	/// Removes `_cell` and every newer entry (indices 0 through its index) and clears their color.
	/// It does nothing to the list if `_cell` is missing or is the socket cell. Either way the lamp
	/// goes dark and the head position resyncs. For example, with path [C, B, A, socket], removing
	/// B leaves [A, socket].
	/// </summary>
	public void removeCellFromPath(Cell _cell, bool update_road = true) {
		int remove_index = cell_path.IndexOf(_cell);
		if (remove_index != -1 && remove_index != cell_path.Count - 1) {
			for (int i = 0; i < (remove_index + 1); i++) {
				cell_path[i].setLineColor(string.Empty);
			}
			cell_path.RemoveRange(0, remove_index + 1);
		}
		current_cell_position = cell_path[0].getCoordinates();

		if (lamp.light_enabled) {
			lamp.turnOn(false);
		}

		if (update_road) {
			resetLineRendPoints();
		}
	}
		
	/// <summary>
	/// Keeps `_cell` as the new head by removing the cells newer than it. Nothing happens when
	/// `_cell` is already the head, is absent, or is the socket cell.
	/// </summary>
	public void removePathAfterCell(Cell _cell) {
		if (cell_path.Count > 1 && cell_path[0] == _cell) {
			return;
		}
		int remove_index = cell_path.IndexOf(_cell);
		if (remove_index > 0 && remove_index != cell_path.Count - 1) {
			removeCellFromPath(cell_path[remove_index - 1]);
		}
	}

	public bool isEnabled() {
		return lamp.light_enabled;
	}

	public void removeTmpPoint() {
		resetLineRendPoints();
	}

	/// <summary>
	/// With `add_first`, slot 0 holds `first_point` and the cell centers shift by one. A 3-cell
	/// path then gives 4 positions. Without it, slot 0 is first written with `first_point` and then
	/// overwritten by the head's center.
	/// </summary>
	void resetLineRendPoints(bool add_first = false, Vector3 first_point = new Vector3()) {
		int addition = !add_first ? 0 : 1;
		line_rend.positionCount = cell_path.Count + addition;
		line_rend.SetPosition(0, first_point);
		for (int i = 0; i < cell_path.Count; i++) {
			line_rend.SetPosition(i + addition, cell_path[i].getCenterPosition());
		}
		if (mid_image) {
			mid_image.SetActive(line_rend.positionCount > 1);
		}
	}

	/// <summary>
	/// Handles the pointer over a cell while this socket is being dragged. Jumps and diagonal moves
	/// are routed through `getWavePath`. Moves onto an orthogonal neighbor or the head extend or
	/// retract the line, and the line's front end follows the pointer inside the cell.
	/// </summary>
	public void mouseOverCell(Cell _cell) {
		if (_cell == null) {
			return;
		}

		//От сокета до сокета маха не работает, чтобы лампочку не закрывать плитками 
		if (_cell == CellController.Instance.getCell(socket_cell_position)) {
			return;
		}

		//Проверяем, занята ли плитка другой ячейкой, или не служит ли она местом, где помещается лампочка
		if (!_cell.free && _cell.getCoordinates() != lamp_cell_position) {
			return;
		}

		//Если мы попадаем на ячейку, путь до которой полностью не просчитывается, ищем обходной путь
		if (Mathf.Abs(current_cell_position.x - _cell.getCoordinates().x) > 1f || 
            Mathf.Abs(current_cell_position.y - _cell.getCoordinates().y) > 1f) {
			// A jump of more than one cell, for example from (2,2) to (5,2), is filled in cell by
			// cell along the route from the current head.
			var wave = CellController.Instance.getWavePath(current_cell_position, _cell.getCoordinates());
			wave.ForEach(w => {
				addCellToPath(CellController.Instance.getCell(w));
			});
			//Если не получается просчитать прямой путь, пытаемся проложить новый путь
			if (wave.Count == 0) {
				// When no route exists from the head, a route is searched from the socket itself,
				// passing this socket's color. If one is found, the line is cleared and rebuilt
				// along it.
				wave = CellController.Instance.getWavePath(socket_cell_position, _cell.getCoordinates(), color);
				if (wave.Count != 0) {
					removeLine();
					wave.ForEach(w => {
						addCellToPath(CellController.Instance.getCell(w));
					});
				}
			}

			resetLineRendPoints();
			return;
		}

		// Reached only for a one-step diagonal move, since larger gaps returned above. The
		// diagonal is turned into an orthogonal route.
		if (Mathf.Abs(current_cell_position.x - _cell.getCoordinates().x) != 0 && Mathf.Abs(current_cell_position.y - _cell.getCoordinates().y) != 0) {
			//решаем для тех случаев, когда стоит в уголок, и начинаем вести дорожку по таким плиткам
			var wave = CellController.Instance.getWavePath(current_cell_position, _cell.getCoordinates());
			wave.ForEach(w => {
				addCellToPath(CellController.Instance.getCell(w));
			});

			//Если не получается просчитать прямой путь, пытаемся проложить новый путь
			if (wave.Count == 0) {
				wave = CellController.Instance.getWavePath(socket_cell_position, _cell.getCoordinates(), color);
				if (wave.Count != 0) {
					removeLine();
					wave.ForEach(w => {
						addCellToPath(CellController.Instance.getCell(w));
					});
				}
			}

			resetLineRendPoints();
			return;
		}


		//соединению подлежат прямые на противоположных гранях плиток
		//определяем грань и координаты курсора, предполагая, что дорожка строится до этой стороны
		Vector3 mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		//Эта функция возвращает буфер точки курсора
		mousePoint = _cell.getNearToAxis(mousePoint);
		//Хак, отодвигаем точку курсора относительно плитки
		mousePoint.z = -1f;


		// From here `_cell` is either the head or an orthogonal neighbor of it.
		if (cell_path[0] != _cell) {
			if (cell_path[0].getCoordinates() == lamp_cell_position) {
				return;
			}
			// The pointer point is snapped onto the cell's center line along the direction of
			// travel. A vertical step keeps the line straight by fixing x, and a horizontal step
			// fixes y.
			if ((cell_path[0].getCoordinates() - _cell.getCoordinates()).x == 0) {
				mousePoint.x = _cell.getCenterPosition().x;
			} else {
				mousePoint.y = _cell.getCenterPosition().y;
			}
			// If the path grew, the head's own point is replaced by the pointer so the line ends
			// under the cursor instead of at the cell center.
			var moving_way_back = addCellToPath(_cell);
			if (moving_way_back) {
				resetLineRendPoints(true, mousePoint);
			} else {
				resetLineRendPoints();
				line_rend.SetPosition(0, mousePoint);
			}
		} else {
			// The pointer is still inside the head cell. `cell_path[1]` exists because the socket
			// cell was rejected earlier, so the head here is never the only entry.
			int sector = _cell.getSector(mousePoint);

			//Определяем, что мы идем от сокета обратно к ячейке
			int current_sector = _cell.getSector(cell_path[1].getCenterPosition());

			Cell cell_under_lamp = _cell.getNeighborCell(sector);
			bool cell_free = cell_under_lamp != null ? cell_under_lamp.free || cell_under_lamp.getCoordinates() == lamp_cell_position : false;
			// Pointing away from the previous cell draws a stub toward the neighbor only if that
			// neighbor is free or is the lamp cell. Pointing back toward it just pulls the line's
			// end to the pointer.
			if (current_sector != sector) {
				if (!cell_free) {
					return;
				}
				resetLineRendPoints(true, mousePoint);
			} else {
				resetLineRendPoints();
				line_rend.SetPosition(0, mousePoint);
			}
		}
	}


	/// <summary>
	/// Pulses both line ends and the socket's middle sprite toward `ready_color` over 0.5 s.
	/// </summary>
	public void showReadyAnim() {
		SpriteRenderer socket_mid = mid_image.GetComponent<SpriteRenderer>();
		StartCoroutine(CommonIncludes.universalPingPongLerpColor(line_rend.startColor, ready_color, 0.5f, false, item 
			=> line_rend.startColor = item
		));
		StartCoroutine(CommonIncludes.universalPingPongLerpColor(line_rend.endColor, ready_color, 0.5f, false, item 
			=> line_rend.endColor = item
		));
		StartCoroutine(CommonIncludes.universalPingPongLerpColor(socket_mid.color, ready_color, 0.5f, false, item 
			=> socket_mid.color = item
		));
	}

	/// <summary>
	/// `scale_coroutine` makes this start only once per socket. It pulses the socket and lamp
	/// bodies to 95 % of their current scale.
	/// </summary>
	public void showScaleAnim() {
		if (scale_coroutine != null) {
            return;
        }

		GameObject lamp_body = lamp.gameObject.getChildGameObject("lamp");
		scale_coroutine = StartCoroutine(CommonIncludes.updateBoundScale(body_image.transform.localScale, 
			body_image.transform.localScale * 0.95f, 0.5f, body_image, true));
		StartCoroutine(CommonIncludes.updateBoundScale(lamp.body_image.transform.localScale, 
			lamp.body_image.transform.localScale * 0.95f, 0.5f, lamp.body_image, true));
	}
}
