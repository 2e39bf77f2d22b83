using UnityEngine;

using System;
using System.Collections;

namespace PopStarArcade
{
	/// <summary>
	/// The view of one board cell and its input: a press on it goes to PSALogic.OnPressCell. It shows
	/// the cell's colour, weather, letter, selection and text. When the cell pops it fades out and
	/// turns the cell into an empty Void cell with status Normal; a bonus cell just fades out. A
	/// dirty cell falls to its slot with the moveSettings physics and is clean once it lands.
	/// </summary>
	public class PSACell : NorneFen.UIGridItem {
		public UISprite cellSprite;
		public UILabel labelText;
		public GameObject objectSelection;
		public UISprite weatherSprite;
		public PSACellLetter letter;

		/// <summary>
		/// Sprite per starType 1 to 5, the colour name after the last '_'.
		/// </summary>
		public string[] starSpriteNames = new string[] { "Cell_Blue", "Cell_Green", "Cell_Purple", "Cell_Red", "Cell_Yellow" };
		public string noStarSpriteName = "Cell_White";

		/// <summary>
		/// Sprite per WeatherEffect.
		/// </summary>
		public string[] weatherSpriteNames = new string[] { "", "Weather_Rain", "Weather_Snow" };

		public AudioClip audioLanding;
		public AudioClip audioPop;
		public AudioClip audioBonus;

		public float popDuration = 0.15f;

		public PSACellInfo.Settings moveSettings = new PSACellInfo.Settings();

		public bool debug = false;

		private PSACellLetter mLetter;
		private GameCellStatus mStatus;
		private GameCellType mType;
		private Color mSpriteColor = Color.white;
		private Coroutine mFlash;

		public PSACellInfo cellInfo {
			get { return itemData as PSACellInfo; }
		}

		public bool isMoving {
			get { return mMoving; }
		}

		private PSAGrid grid {
			get { return mGrid as PSAGrid; }
		}

		protected override void InitItem() {
			base.InitItem();

			mLetter = letter;
			mSpriteColor = cellSprite.color;
			mStatus = cellInfo.cellStatus;
			mType = GameCellType.None;

			UpdateCell();
		}

		void OnPress(bool pressed) {
			if (pressed && !grid.paused && (grid.acceptInput == null || grid.acceptInput(cellInfo))) {
				PSALogic.instance.OnPressCell(cellInfo);
			}
		}

		/// <summary>
		/// Shows the cell as its data stands, and starts the pop or bonus when its status turns so.
		/// </summary>
		public void UpdateCell() {
			PSACellInfo info = cellInfo;

			if (info.cellStatus != mStatus) {
				mStatus = info.cellStatus;
				if (mStatus == GameCellStatus.Pop) {
					StartCoroutine(ProcessPop());
				} else if (mStatus == GameCellStatus.Bonus) {
					StartCoroutine(ProcessBonus());
				}
			}

			// A letter part given away by PlayOpen comes back when the cell is made a letter again.
			if (info.cellType != mType) {
				mType = info.cellType;
				if (mType == GameCellType.Letter) {
					letter = mLetter;
				}
			}

			cellSprite.enabled = !info.isEmpty;
			if (info.isEmpty) {
				cellSprite.spriteName = string.Empty;
			} else if (info.starType >= 1 && info.starType <= starSpriteNames.Length) {
				cellSprite.spriteName = starSpriteNames[info.starType - 1];
			} else {
				cellSprite.spriteName = noStarSpriteName;
			}

			if (labelText) {
				labelText.text = info.text;
			}

			if (objectSelection) {
				objectSelection.SetActive(info.isSelected);
			}

			if (mLetter) {
				mLetter.gameObject.SetActive(info.cellType == GameCellType.Letter && letter == mLetter);
				mLetter.SetLetter(info.letter);
			}

			UpdateWeather();
		}

		public void UpdateWeather() {
			if (!weatherSprite) {
				return;
			}

			bool show = cellInfo.cellType == GameCellType.Weather && cellInfo.weather != WeatherEffect.None;
			weatherSprite.gameObject.SetActive(show);
			if (show) {
				weatherSprite.spriteName = weatherSpriteNames[(int)cellInfo.weather];
			}
		}

		/// <summary>
		/// Switches the sprite between its colour and color every loopTime, for duration seconds or,
		/// with 0, until the next Flash, pop or bonus.
		/// </summary>
		public void Flash(Color color, float loopTime, float duration) {
			StopFlash();
			mFlash = StartCoroutine(ProcessFlash(color, loopTime, duration));
		}

		/// <summary>
		/// Stops any move and puts the view at a position of the board.
		/// </summary>
		public void SetPosition(Vector3 position) {
			StopMove();
			transform.localPosition = position;
		}

		/// <summary>
		/// Falls to the cell's slot, after delay seconds.
		/// </summary>
		public void Fall(float delay) {
			StartMove(ProcessFall(delay));
		}

		/// <summary>
		/// Starts from position and falls to the slot after delay seconds, as the board comes in.
		/// </summary>
		public void PlayIntro(Vector3 position, float delay) {
			transform.localPosition = position;
			Fall(delay);
		}

		/// <summary>
		/// Slides sideways to x in duration seconds.
		/// </summary>
		public void Slide(float x, float duration) {
			StartMove(ProcessSlide(x, duration));
		}

		IEnumerator ProcessPop() {
			PSALogic.instance.popping++;

			IEnumerator fade = Fade(audioPop, EventType.Game_CellPop);
			while (fade.MoveNext()) {
				yield return fade.Current;
			}

			PSACellInfo info = cellInfo;
			info.isSelected = false;
			info.text = string.Empty;
			info.cellType = GameCellType.Void;
			info.cellStatus = GameCellStatus.Normal;

			cellSprite.alpha = 1f;

			// Through the setter: the last pop to end, with no cell left to fall, shifts the columns.
			PSALogic.instance.popping--;
		}

		IEnumerator ProcessBonus() {
			IEnumerator fade = Fade(audioBonus, EventType.Game_CellBonus);
			while (fade.MoveNext()) {
				yield return fade.Current;
			}

			cellSprite.alpha = 0f;
		}

		/// <summary>
		/// Plays the sound, throws the cell's event and fades the sprite out over popDuration.
		/// </summary>
		IEnumerator Fade(AudioClip audio, EventType eventType) {
			StopFlash();

			if (audio) {
				NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audio, NorneFen.FX.SoundType.FX);
			}

			NorneFen.ManagerBase<NorneFen.EventManagerBase<EventType>>.instance.ThrowEvent(eventType, cellInfo);

			for (float time = 0f; time < popDuration; time += Time.deltaTime) {
				cellSprite.alpha = 1f - time / popDuration;

				yield return null;
			}
		}

		/// <summary>
		/// Falls as the drop curves of GameActionPop are made: speed grows by moveAcceleration, a
		/// landing faster than 100 bounces back at bounceFactor, a slower one stops. The slot is
		/// looked up each frame, so a cell whose slot moves down while it falls goes on to it.
		/// </summary>
		IEnumerator ProcessFall(float delay) {
			if (delay > 0f) {
				yield return new WaitForSeconds(delay);
			}

			if (transform.localPosition.y > SlotY()) {
				float velocity = moveSettings.initialVelocity;
				bool bouncing = false;

				while (true) {
					yield return null;

					float deltaTime = Time.deltaTime;
					float moved = velocity * deltaTime + 0.5f * moveSettings.moveAcceleration * deltaTime * deltaTime;
					velocity += moveSettings.moveAcceleration * deltaTime;
					if (bouncing && velocity > 0f) {
						break;
					}
					bouncing = false;

					float slotY = SlotY();
					float height = transform.localPosition.y - slotY - moved;
					if (height <= 0f) {
						if (velocity <= 100f) {
							break;
						}
						height = 0f;
						velocity = -velocity * moveSettings.bounceFactor;
						bouncing = true;
					}

					SetY(slotY + height);
				}

				if (audioLanding) {
					NorneFen.ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioLanding, NorneFen.FX.SoundType.FX);
				}
			}

			SetY(SlotY());
			EndMove();

			cellInfo.dirty = false;
			grid.OnCellSettled();
		}

		IEnumerator ProcessSlide(float x, float duration) {
			float fromX = transform.localPosition.x;
			for (float time = 0f; time < duration; time += Time.deltaTime) {
				Vector3 position = transform.localPosition;
				position.x = Mathf.Lerp(fromX, x, time / duration);
				transform.localPosition = position;

				yield return null;
			}

			Vector3 end = transform.localPosition;
			end.x = x;
			transform.localPosition = end;

			EndMove();
		}

		IEnumerator ProcessFlash(Color color, float loopTime, float duration) {
			bool flashed = false;
			float time = 0f;
			float next = loopTime;

			while (duration <= 0f || time < duration) {
				yield return null;

				time += Time.deltaTime;
				if (time >= next) {
					flashed = !flashed;
					cellSprite.color = flashed ? color : mSpriteColor;
					next += loopTime;
				}
			}

			cellSprite.color = mSpriteColor;
			mFlash = null;
		}

		private void StopFlash() {
			if (mFlash == null) {
				return;
			}

			StopCoroutine(mFlash);
			mFlash = null;
			cellSprite.color = mSpriteColor;
		}

		private float SlotY() {
			return grid.GetOriginPosition(cellInfo.row, cellInfo.column).y;
		}

		private void SetY(float y) {
			Vector3 position = transform.localPosition;
			position.y = y;
			transform.localPosition = position;
		}
	}
}
