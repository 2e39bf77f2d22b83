using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.GGame;

namespace PopStarArcade
{
	/// <summary>
	/// Runs the scripted first-level tutorial on a preset board, pinning tutorial text and
	/// selection frames above the cell panel while the player is walked through set cells.
	/// </summary>
	public class PSATutorialLogic : TutorialLogic
	{
		void Start()
		{
			base.Start();
		}	

		#region turorial content
		/// <summary>
		/// tutorialCellInfo is the order of the jem when you start the game
		/// </summary>
		[Multiline]
		string tutorialCellInfo = "" +
			"0:-1/5:2 | " +
			"0:-1/5:4 | 0:-1/5:5 | 0:-1/5:5 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:3 | 0:-1/5:2 | 0:-1/5:3 | 0:-1/5:4 | " +
			"0:-1/5:1 | 0:-1/5:5 | 0:-1/5:5 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:5 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:3 | " +
			"0:-1/5:3 | 0:-1/5:2 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:2 | 0:-1/5:5 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:2 | " +
			"0:-1/5:5 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/6:0/2 | 0:-1/5:5 | 0:-1/5:3 | 0:-1/5:3 | 0:-1/5:3 | " +
			"0:-1/5:2 | 0:-1/5:5 | 0:-1/5:5 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:5 | " +
			"0:-1/5:5 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:5 | 0:-1/5:2 | 0:-1/5:4 | " +
			"0:-1/5:1 | 0:-1/5:3 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:1 | " +
			"0:-1/5:1 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | " +
			"0:-1/5:4 | 0:-1/5:1 | 0:-1/5:3 | 0:-1/5:1 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:1 | " +
			"0:-1/5:5 | 0:-1/5:3 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:3 | 0:-1/5:5 |";
		#endregion

		int index_num;//Process cell of x coordinate start id
		int index_num2;//Process cell of x coordinate end id
		int waitStatus;//Waiting for status
		bool liftSelection;//Determine if the position updates
		bool letterStepDone;//Determine whether the letter-cell steps are done
		int x;//Target position update
		int y;//Target position update
		int[] points;//Original position save
		GameObject LetterObject;
		string parentName = string.Empty;
		int status;
		float statusTime;
		Vector3[] textPoints = new Vector3[] { new Vector3(-14.5f, -80.0f, 0),//up,
											   new Vector3(101, 81.5f, 0)};//down
		List<GameObject> gamecells = new List<GameObject>();//Get faster elimination of surrounding cells

		protected override void OnChangeGameStatus(GameLogicStatus prevStatus, GameLogicStatus nextStatus)
		{
			// The tutorial only applies on stage 1 and when the level is not marked skipped;
			// otherwise the base status handling is bypassed entirely.
			if(StageLogic.instance.stage != 1)
				return;

			if(IsLevelTutorialSkip(gameLogic.level))
				return;

			// The preset board must be handed to PSALogic on Init, before the board is built, or
			// the scripted cell coordinates below would not match the board.
			// A resumed stage keeps its own board, which the script's cells do not match.
			if(nextStatus == GameLogicStatus.Init) {
				PSALogic.instance.cellInfoValues = tutorialCellInfo;
				enabled = !GameManager.instance.resumeGame;
			}

			base.OnChangeGameStatus(prevStatus, nextStatus);
		}

		/// <summary>
		/// Each step shows highlights and text, then waits until the base class clears waitForTouch
		/// or resets mWaitingInput to None; changing a coordinate changes which preset cell the
		/// player must press.
		/// </summary>
		IEnumerator ProcessTutorial_Level_1()
		{
			Debug.Log("index_num : " + index_num);

			// Disable other touch input
			mWaitForAllInputs = false;

			ShowText("Tutorial_1_1");
			waitForTouch = true;
			while (waitForTouch)
				yield return null;
			ShowText("Tutorial_1_2");
			waitForTouch = true;
			while (waitForTouch)
				yield return null;

			ShowTouchCell(4, 4, false);
			ShowTouchCell(4, 5, true);
			ShowText("Tutorial_1_3");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None)
				yield return null;
			HideAll();
			
			ShowTouchCell(4, 4, false);
			ShowTouchCell(4, 5, true);
			ShowText("Tutorial_1_4");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None)
				yield return null;
			HideAll();
			
			ShowTouchCell(3, 6, false);
			ShowText("Tutorial_1_6");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None)
				yield return null;
			HideAll();
			
			ShowTouchCell(3, 6, false);
			ShowText("Tutorial_1_7");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None)
				yield return null;
			HideAll();

			ShowTouchCell(3, 7, false);
			ShowTouchCell(2, 7, true);
			ShowTouchCell(1, 7, true);
			ShowText("Tutorial_1_8");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None)
				yield return null;
			HideAll();
			
			ShowTouchCell(3, 7, false);
			ShowTouchCell(2, 7, true);
			ShowTouchCell(1, 7, true);
			ShowText("Tutorial_1_9");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None)
				yield return null;
			HideAll();

			ShowTouchCell(5, 5, false);
			ShowText("Tutorial_1_10");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None)
				yield return null;
			HideAll();

			ShowTouchCell(5, 5, false);
			ShowTouchCell(3, 5, true);
			ShowTouchCell(4, 5, true);
			ShowTouchCell(3, 4, true);
			ShowTouchCell(4, 4, true);
			ShowTouchCell(5, 6, true);
			ShowTouchCell(5, 7, true);
			ShowTouchCell(6, 5, true);
			ShowTouchCell(6, 6, true);
			ShowTouchCell(6, 7, true);
			ShowTouchCell(7, 5, true);
			ShowTouchCell(7, 6, true);
			ShowTouchCell(7, 7, true);
			ShowTouchCell(8, 6, true);

			// From here on, LateUpdate keeps moving any active selection frame under the prompt
			// panel every frame.
			liftSelection = true;
			ShowText("Tutorial_1_10");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None)
				yield return null;
			// Starts the 2-second wait in LateUpdate; the letter-cell branch below runs only once waitStatus
			// reaches 2.
			if(points == null){
				points = getTouchPoint();
				waitStatus = 1;
			}
			// Keeps asking for a touch while no active letter marker exists and the 2-second wait
			// has not finished.
			while(points == null&&waitStatus != 2 )
			{
				Debug.Log("waitStatus  is "+waitStatus);
				HideAll();
				ShowText("Tutorial_1_11");
				waitForTouch = true;
				while (waitForTouch)
					yield return null;
				points = getTouchPoint();
			}
			while (waitStatus == 1)
				yield return null;
			if(points == null ){
				points = getTouchPoint();
			}
			// Runs once: letterStepDone blocks a second pass, and the branch needs the wait to have
			// elapsed.
			if (points != null && points.Length > 0&&!letterStepDone&&waitStatus == 2 ) {
				HideAll();
				// A cell left of column 4 and beyond row 6 puts the tip text at the upper spot;
				// any other cell puts it at the lower one.
				if(points[0] < 4 && points[1] > 6)
				{
					status = 1;
				}else{
					status = 2;
				}
				ShowTouchCell(points[0], points[1], false);
				ShowText("Tutorial_1_12");
				mWaitingInput = TutorialInputType.Press;
				while (mWaitingInput != TutorialInputType.None)
						yield return null;
				int[] neighbourPoints = findSameColourNeighbour(points[0],points[1]);
				// Repeats the prompt until a neighbour with the same sprite colour is found next
				// to the chosen cell.
				while(neighbourPoints == null)
				{
					HideAll();
					ShowTouchCell(points[0], points[1], false);
					ShowText("Tutorial_1_12");
					mWaitingInput = TutorialInputType.Press;
					while (mWaitingInput != TutorialInputType.None)
							yield return null;
					neighbourPoints = findSameColourNeighbour(points[0],points[1]);
				}
				// x and y are only set while both are still zero, so the first neighbour found is
				// kept for the rest of the tutorial.
				if(neighbourPoints != null && x == 0 &&y ==0 )
				{
					x = neighbourPoints[0];
					y = neighbourPoints[1];
				}
				HideAll();
				ShowTouchCell(x, y, false);
				ShowText("Tutorial_1_14");
				mWaitingInput = TutorialInputType.Press;
				while (mWaitingInput != TutorialInputType.None)
						yield return null;

				HideAll();
				ShowTouchCell(x, y, false);
				ShowText("Tutorial_1_14");
				SelectionObjectView();
				mWaitingInput = TutorialInputType.Press;
				while (mWaitingInput != TutorialInputType.None)
						yield return null;
				letterStepDone = true;
			}
			
			RestoreCellParents();
			HideAll();
			ShowText("Tutorial_1_15");
			// Forces the upper text spot and lets missionTipView show the tip icon.
			status = 1;
			missionTipView();
			waitForTouch = true;
			while (waitForTouch)
				yield return null;
			RestoreCellParents();
			HideAll();
			ShowText("Tutorial_1_16");
			tipIconHidden();
			waitForTouch = true;
			while (waitForTouch)
				yield return null;
		}

		#region tip

		/// <summary>
		/// Tips button has been hidden nature
		/// </summary>
		private void tipIconHidden()
		{
			GameObject obj = GameObject.FindGameObjectWithTag("TipIcon");
			if(obj != null)
			{
				obj.GetComponent<UISprite>().enabled = false;
			}
		}	


		/// <summary>
		/// Tips during this tutorial opening notes can be clicked
		/// then this move and release the cell panel attached to other
		/// the problem is slightly hovering movement over the effect
		/// </summary>
		private void missionTipView()
		{
			// Shows the tip icon only when the text is at the upper spot.
			if(status == 1)
			{
				GameObject obj = GameObject.FindGameObjectWithTag("TipIcon");
				if(obj != null)
				{
					obj.GetComponent<UISprite>().enabled = true;
				}
				
			}
			GameObject object1 = GameObject.FindGameObjectWithTag("Mission");
			if(object1 != null)
			{
				GameObject object2 = GameObject.FindGameObjectWithTag("Prompt");
				if(object2 != null)
				{
					UIPanel up = object2.GetComponentInChildren<UIPanel>();
					// Reparenting under the prompt panel draws the mission view above the cells;
					// toggling active makes NGUI pick up the new panel.
					object1.transform.parent = up.transform;
					object1.SetActive(false);
					object1.SetActive(true);
				}
			}
		}
		#endregion
		#region touch cell operation

		
		/// <summary>
		/// Access to pre-search cell coordinates
		/// </summary>
		int[] getTouchPoint()
		{
			// Returns the first active letter marker's parent cell coordinates after remapping, or
			// null when none is active; also sets LetterObject and parentName for findSameColourNeighbour.
			int[] points = null;
			GameObject[] obj = GameObject.FindGameObjectsWithTag("Letter");
			foreach(GameObject ob in obj)
			{
				if(ob.active)
				{
					points = new int[2];
					string str = ob.transform.parent.name;
					LetterObject = ob.transform.parent.gameObject;
					// Parent names are expected as "Name(x,y)"; a name without brackets makes
					// Substring throw.
					parentName = str.Substring(0,str.IndexOf('('));
					str = str.Substring(str.IndexOf('(') + 1);
					str = str.Substring(0 ,str.IndexOf(')'));
					string[] st = str.Split(new char[]{','});
					points[0] = int.Parse(st[0]);
					points[1] = int.Parse(st[1]);
					// The raw coordinates parsed above are replaced by the remapped pair.
					points = updatePosition(int.Parse(st[0]), int.Parse(st[1]));
					return points;
				}
			}
			return null;
		}	

		#endregion

		#region update position

		/// <summary>
		/// Sometimes the first cursor position cell, cell's current position
		/// 
		/// Get into constant update action
		/// </summary>
		void LateUpdate()
		{
			// waitStatus 1 counts up; after 2 seconds it becomes 2 and the tutorial's letter-cell branch
			// may run.
			if (waitStatus == 1) {
								statusTime += Time.deltaTime;
								if (statusTime >= 2.0f) {
										waitStatus = 2;
										statusTime = 0.0f;
								}
						}
			if(liftSelection){
				SelectionObjectView();
			}
			// Re-applies the text position every frame so the tip text stays at the spot chosen by
			// status.
			if (status != 0) 
			{
				GameObject tipText = GameObject.FindGameObjectWithTag("TipText");
				if(tipText != null)
				{
					if(status == 1)
					{
						
						if(tipText.transform.localPosition != textPoints[0])
						{
							tipText.transform.localPosition = textPoints[0];
						}
						
					}else if(status == 2)
					{
						if(tipText.transform.localPosition != textPoints[1])
						{
							tipText.transform.localPosition = textPoints[1];
						}
					}
				}
			}
		}

		/// <summary>
		/// Determine whether coordinate of the same color around 
		/// </summary>
		int[] findSameColourNeighbour(int x ,int y)
		{
			// The board is taken as 10 by 10; coordinates outside it give no neighbour.
			if(x < 0 || x >= 10 || y < 0 || y >= 10)
			{
				return null;
			}
			int[] ints;
			string s;
			s = parentName + "(" + (x-1) + "," + y + ")";
			// gamecells is never cleared, so each call also rechecks neighbours from earlier
			// calls, in the order they were added.
			gamecells.Add(GameObject.Find(s));
			s = parentName + "(" + (x+1) + "," + y + ")";
			gamecells.Add(GameObject.Find(s));
			s = parentName + "(" + x + "," + (y-1) + ")";
			gamecells.Add(GameObject.Find(s));
			s = parentName + "(" + x + "," + (y+1) + ")";
			gamecells.Add(GameObject.Find(s));
			foreach(GameObject ob in gamecells)
			{
				if(ob != null)
				{
					UISprite[] sb = LetterObject.GetComponentsInChildren<UISprite>();
					UISprite[] sb1 = ob.GetComponentsInChildren<UISprite>();
					foreach(UISprite uc in sb1)
					{

						if(uc.name == "Sprite (Cell)")
						{
							ints = new int[2];
							// Colour is the last "_" part of the sprite name, compared without
							// case, e.g. "cell_Red" matches "CELL_red".
							string[] st1 = uc.spriteName.Split(new char[]{'_'});
							string st3 = st1[st1.Length -1];
							foreach(UISprite uz in sb)
							{
								string[] st2 = uz.spriteName.Split(new char[]{'_'});
								string st4 = st2[st2.Length -1];
								if(st3.ToLower() == st4.ToLower())
								{
									string str = ob.name;
									str = str.Substring(str.IndexOf('(') + 1);
									str = str.Substring(0 ,str.IndexOf(')'));
									string[] st = str.Split(new char[]{','});
									ints[0] = int.Parse(st[0]);
									ints[1] = int.Parse(st[1]);

									return ints;
								}
							}
						}
					}
				}
			}
			return null;
		}		

		/// <summary>
		/// Selected boxes showing issues optimized
		/// </summary>
		void SelectionObjectView()
		{
			GameObject[] obs = GameObject.FindGameObjectsWithTag("Selection");
			foreach(GameObject ob in obs)
			{
				if(ob.active)
				{
					GameObject object1 = GameObject.FindGameObjectWithTag("Prompt");
					if(object1 != null)
					{
						UIPanel up = object1.GetComponentInChildren<UIPanel>();
						   // Only reparents the frame's parent when it is not already under the
						   // prompt panel, so the call every frame is cheap after the first move.
						   if(ob.transform.parent.parent != up.transform)
						 	{
								ob.transform.parent.parent = up.transform;
								ob.transform.parent.gameObject.SetActive(false);
								ob.transform.parent.gameObject.SetActive(true);
							}
					}
				}
			}
		}

		void RestoreCellParents()
		{
			// Puts every cell and the mission view back under "Cells", undoing the moves made to
			// lift them above the prompt panel.
			GameObject[] ojs = GameObject.FindGameObjectsWithTag("gamecell");
			GameObject father = GameObject.Find("Cells");
			if(ojs != null && ojs.Length >0)
			{
				foreach(GameObject ob in ojs)
				{
					ob.transform.parent = father.transform;
				}
			}
			GameObject object1 = GameObject.FindGameObjectWithTag("Mission");
			object1.transform.parent = father.transform;
		}

		/// <summary>
		/// Update to the screen display in the correct cell
		/// To protect the selection panel was masked
		/// </summary>
		int[] updatePosition(int a , int b)
		{
			// Remaps some preset coordinates to other cells, e.g. (0,5) becomes (6,5); any pair
			// not listed is returned as is.
			if(a == 0 && b == 4)
			{
				a = 3;
				b = 4;
			}
			if(a == 0 && b == 5)
			{
				a = 6;
				b = 5;
			}
			if(a == 0 && b == 6)
			{
				a = 5;
				b = 6;
			}
			if(a == 0 && b == 7)
			{
				a = 5;
				b = 7;
			}
			if(a == 1 && b == 4)
			{
				a = 4;
				b = 4;
			}
			if(a == 1 && b == 5)
			{
				a = 7;
				b = 5;
			}
			if(a == 1 && b == 6)
			{
				a = 6;
				b = 6;
			}
			if(a == 2 && b == 6)
			{
				a = 7;
				b = 6;
			}
			if(a == 3 && b == 6)
			{
				a = 8;
				b = 6;
			}
			if(a == 4 && b == 7)
			{
				a = 6;
				b = 7;
			}
			return new int[]{a , b};
		}
		#endregion

	}
}
