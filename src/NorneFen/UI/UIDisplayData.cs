/*
 * Observes one named value in a DataContainer and writes it into the NGUI widgets that are
 * assigned or found on the same GameObject. Awake fills in missing widget references and records
 * their starting state, and Start registers with the container. Update can ask the container to
 * republish every updateTime seconds, and OnDestroy unregisters through DataManager. OnUpdateData
 * unwraps the value and routes it by runtime type to the toggle, numeric widgets, texture or
 * label. It then reformats numeric label text by displayType and clears it when it equals
 * hideValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.UI {
	/// <summary>
	/// It automatically updates UI connected with data.
	/// </summary>

	[AddComponentMenu("NorneFen/UI/UIDisplayData")]
	public class UIDisplayData : MonoBehaviour, IDataObserver {
		public enum DisplayType {
			Normal,
			Distance,
			DistanceWithUnit,
			DistanceWithSignUnit,
			NumericWithSign,
			Speed,
			Ordinal,
			Par,
			VectorLength,

			TextureWithURL,
			
			DictionaryValue,
			SpriteName,
			Localized,
			DataStorageValue,
			
			Max,
		};
		
		#region Inspector Variables
		
		/// <summary>
		/// Static, so switching to yards changes every instance and every static formatting call.
		/// </summary>
		public static bool isYard;
		public bool debug;
		public UILabel labelData;
		public UIProgressBar progressData;
		public UISpriteGauge gaugeData;
		public UISpritePages pagesData;
		public UISprite spriteData;
		public UITexture textureData;
		public UIToggle toggleData;

		private float mElapsedTime = 0.0f;
		/// <summary>
		/// Seconds between polls; any negative value turns polling off.
		/// </summary>
		public float updateTime = -1.0f;
		
		public double numericOffset = 0;
		/// <summary>
		/// Maps numbers to 0..1 for progress and gauge, e.g. range (0, 200) turns 50 into 0.25.
		/// </summary>
		public Vector2 sliderRange = new Vector2(0.0f, 1.0f);

		public string numericFormat = "N0";
		public string dictionaryKey;

		public string hideValue = string.Empty;
		/// <summary>
		/// When false, metric distances under 0.1 switch to cm and under 0.01 to mm.
		/// </summary>
		public static bool useMeterOnly = true;
		
		public DataContainer dataContainer;
		public DisplayType displayType;
		
		[HideInInspector]
		public string dataName;
		#endregion
		
		#region Protected Variables

		protected string mInitLabelData;
		protected float mInitSliderData;
		protected float mInitGaugeData;
		protected int mInitPagesData;
		protected string mInitSpriteData;
		protected Texture mInitTextureData;
		protected bool mInitToggleData;
		#endregion
		
		#region Static Methods

		/// <summary>
		/// Yards win over the metric switch: 100 becomes about 109.36 yd before formatting. In
		/// meters with useMeterOnly false, 0.05 gives 5 cm and 0.005 gives 5 mm.
		/// </summary>
		public static string GetDistanceWithUnit(double distance, string format) {
			string unit = " m";
			
			if (isYard) {
				unit = " yd";
				distance *= 1.093613F;
			} else if (!useMeterOnly) {
				if (Mathf.Abs((float)distance) < 0.01F) {
					unit = " mm";
					distance *= 1000.0f;
				} else if (Mathf.Abs((float)distance) < 0.1F) {
					unit = " cm";
					distance *= 100.0f;
				}
			}
			
			return distance.ToString(format) + unit;
		}
		
		/// <summary>
		/// Rounds values of magnitude at least 1 to digitLength significant digits and caps the
		/// decimals at the digits left over; smaller values keep fixedLength as given.
		/// </summary>
		public static string ToString(double val, DisplayType display, int digitLength, int fixedLength) {
			
			string format = "0";
			
			int integerDigits = (int)Mathf.Log10(Mathf.Abs((float)val)) + 1;
			
			float mul = Mathf.Pow(10.0F, digitLength - integerDigits);
			
			// E.g. 123.456 with digitLength 5 and fixedLength 3: integerDigits 3, mul 100, val
			// 123.46, fixedLength min(3, 2) = 2, format "0.00".
			if (Mathf.Abs((float)val) >= 1.0F) {
				val = Mathf.RoundToInt((float)val * mul) / mul; 
				fixedLength = Mathf.Min(fixedLength, digitLength - integerDigits);
			}
			if (fixedLength > 0) {
				format += ".";

				for (int i = 0; i < fixedLength; i++) {
					format += "0";
				}
			}
			
			return ToString(val, display, format);
		}
		
		/// <summary>
		/// Cases not listed, such as Normal or VectorLength, fall through to plain formatting.
		/// </summary>
		public static string ToString(double val, DisplayType display, string format) {
			
			switch (display) {
				// Distance converts to yards when isYard is set but adds no unit text.
				case DisplayType.Distance:
					if(isYard) {
						val *= 1.093613F;
					}
					return val.ToString(format);
				case DisplayType.DistanceWithUnit:
					return GetDistanceWithUnit(val, format);
				case DisplayType.DistanceWithSignUnit: {
						// Only positive values get a plus; negatives keep the minus from
						// formatting and zero gets none.
						string plusMinus = val > 0 ? "+" : string.Empty;
					return plusMinus + GetDistanceWithUnit(val, format);
				}
				case DisplayType.NumericWithSign: {
						string plusMinus = val > 0 ? "+" : string.Empty;
					return plusMinus + val.ToString(format);
				}
				case DisplayType.Ordinal:
					// Only exactly 1, 2 and 3 get their own suffixes; every other value, e.g. 4 or
					// 12, gets "th".
					if (val == 1) {
						return "1st";
					} else {
						if (val == 2) {
							return "2nd";
						} else {
							if (val == 3) {
								return "3rd";
							} else {
								return val.ToString(format) + "th";
							}
						}
					}
				case DisplayType.Speed:
					return val.ToString(format) + "m/s";
				case DisplayType.Par:
					return "Par" + val.ToString(format);
			}
			
			return val.ToString(format);
		}
		#endregion

		
		#region MonoBehaviour Methods
		/// <summary>
		/// Assigned widgets win over ones found on this GameObject; starting values are recorded
		/// before any data arrives so ResetData can restore them.
		/// </summary>
		protected virtual void Awake(){
			if (!labelData) {
				labelData = GetComponent<UILabel>();
			}
			if (labelData) {
				mInitLabelData = labelData.text;
			}

			if (!progressData) {
				progressData = GetComponent<UIProgressBar>();
			}
			if (progressData) {
				mInitSliderData = progressData.value;
			}

			if (!gaugeData) {
				gaugeData = GetComponent<UISpriteGauge>();
			}
			if (gaugeData) {
				mInitGaugeData = gaugeData.value;
			}

			if (!pagesData) {
				pagesData = GetComponent<UISpritePages>();
			}
			if (pagesData) {
				mInitPagesData = pagesData.value;
			}

			if (!spriteData) {
				spriteData = GetComponent<UISprite>();
			}
			if (spriteData) {
				mInitSpriteData = spriteData.spriteName;
			}

			if (!textureData) {
				textureData = GetComponent<UITexture>();
			}
			if (textureData) {
				mInitTextureData = textureData.mainTexture;
			}

			if (!toggleData) {
				toggleData = GetComponent<UIToggle>();
			}
			if (toggleData) {
				mInitToggleData = toggleData.value;
			}
		}

		protected virtual void Start(){
			if (dataContainer != null && !string.IsNullOrEmpty(dataName)) {
				dataContainer.RegisterObserver(dataName, this);
			}
		}

		protected virtual void OnDestroy() {
			// Unregistering goes through DataManager rather than dataContainer and is skipped when
			// no manager instance exists.
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UnregisterObserver(this);
			}
		}
		
		protected virtual void Update() {
			if (!dataContainer || (updateTime < 0.0f)) {
				return;
			}
			
			mElapsedTime += Time.deltaTime;
			
			if ( mElapsedTime < updateTime) {
				return;
			}
			
			// Keeps the overshoot so polls stay on schedule, e.g. updateTime 0.5 with 0.6 elapsed
			// leaves 0.1; even after a long frame only one poll runs.
			mElapsedTime = mElapsedTime % updateTime;
			
			dataContainer.UpdateData(dataName);
		}
		#endregion
		
		public void ResetData(){

			if (labelData) {
				labelData.text = mInitLabelData;
			}

			if (progressData) {
				progressData.value = mInitSliderData;
			}

			if (gaugeData) {
				gaugeData.value = mInitGaugeData;
			}

			if (pagesData) {
				pagesData.value = mInitPagesData;
			}

			if (spriteData) {
				spriteData.spriteName = mInitSpriteData;
			}
			
			if (textureData) {
				textureData.mainTexture = mInitTextureData;
			}

			if (toggleData) {
				toggleData.value = mInitToggleData;
			}
		}
		
		#region IDataObserver
		public void OnUpdateData(IDataContainer container, string dataName, object dataValue, Type dataType){
			
			// Exceptions are logged with the object's hierarchy path instead of reaching the
			// container that called.
			try {
				if (!Application.isPlaying) {
					return;
				}
				
				if (debug) {
					Debug.Log("UIDisplayData.OnUpdateData : '" + dataName + "' - '" + ( dataValue == null ? "null" : dataValue.ToString() ) + "'");
				}
				
				if (dataValue == null) {
					// Null restores every widget to its Awake state.
					ResetData();
					return;
				}
				
				// extract value from dictionary
				if (!string.IsNullOrEmpty(dictionaryKey)) {
					// The value must be an IDictionary holding dictionaryKey, or nothing is
					// updated; the entry then replaces the value and its runtime type drives the
					// rest.
					if (!(dataValue is IDictionary)) {
						Debug.LogError("UIDisplayData.OnUpdateData() error : '" + dataName + "' Data is not IDictionary !!!");
						return;
					}
					if (!((IDictionary)dataValue).Contains(dictionaryKey)) {
						Debug.LogWarning("UIDisplayData.OnUpdateData() warning : '" + dataName + "' Dictionary has no key '" + dictionaryKey + "' !!!");
						return;
					}
					dataValue = (((IDictionary)dataValue)[dictionaryKey]);
					dataType = dataValue.GetType();
				}

				if (displayType == DisplayType.DataStorageValue) {
					if (!(dataValue is DataStorageValue)) {
						Debug.LogError("UIDisplayData.OnUpdateData() error : '" + dataName + "' Data is not IDictionary !!!");
						return;
					}
					DataStorageValue v = (DataStorageValue)dataValue;
					dataValue = v.parsed;
					dataType = dataValue.GetType();
				}

				// extract vector magnitude
				if (displayType == DisplayType.VectorLength) {
					// Only Vector3 qualifies; its float magnitude then takes the float branch
					// below.
					if (dataType != typeof(Vector3)) {
						Debug.LogError("UIDisplayData.OnUpdateData() error : '" + dataName + "' Data is not Vector3 !!!");
						return;
					}
					dataValue = ((Vector3)dataValue).magnitude;
					dataType = dataValue.GetType();
				}
				
				// localize displayed data
				if (displayType == DisplayType.Localized) {
					// Only strings are looked up; dataType stays string, so the translation
					// reaches the label through the final else branch.
					if (dataType == typeof(string)) {
						dataValue = LocalizationManager.instance.Get((string)dataValue);
					}
				}

				// A bool sets the toggle and then also reaches the final else, which writes "True"
				// or "False" into the label.
				if (dataType == typeof(bool)) {
					if (toggleData) {
						toggleData.value = (bool)dataValue;
					}
				}
				
				// Each numeric branch adds numericOffset, formats the label with numericFormat,
				// scales by sliderRange for progress and gauge, and truncates to int for pages.
				if (dataType == typeof(int)) {
					if (labelData) {
						labelData.text = ((int)dataValue + numericOffset).ToString(numericFormat);
					}
					if (progressData) {
						progressData.value = ((float)((int)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					}
					if (gaugeData) {
						gaugeData.value = ((float)((int)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					}
					if (pagesData) {
						pagesData.value = (int)((int)dataValue + numericOffset);
					}
				} else if (dataType == typeof(long)) {
					if (labelData) {
						labelData.text = ((long)dataValue + numericOffset).ToString(numericFormat);
					}
					if (progressData) {
						progressData.value = ((float)((long)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					}
					if (gaugeData) {
						gaugeData.value = ((float)((long)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					}
					if (pagesData) {
						pagesData.value = (int)((long)dataValue + numericOffset);
					}
				} else if (dataType == typeof(float)) {
					if (labelData) {
						labelData.text = ((float)dataValue + numericOffset).ToString(numericFormat);
					}
					if (progressData) {
						progressData.value = (float)((float)dataValue + numericOffset - sliderRange.x) / (sliderRange.y - sliderRange.x);
					}
					if (gaugeData) {
						gaugeData.value = (float)((float)dataValue + numericOffset - sliderRange.x) / (sliderRange.y - sliderRange.x);
					}
					if (pagesData) {
						pagesData.value = (int)((float)dataValue + numericOffset);
					}
				} else if (dataType == typeof(double)) {
					if (labelData) {
						labelData.text = ((double)dataValue + numericOffset).ToString(numericFormat);
					}
					if (progressData) {
						progressData.value = ((float)((double)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					}
					if (gaugeData) {
						gaugeData.value = ((float)((double)dataValue + numericOffset) - sliderRange.x) / (sliderRange.y - sliderRange.x);
					}
					if (pagesData) {
						pagesData.value = (int)((double)dataValue + numericOffset);
					}
				}
				
				else if (dataType.IsSubclassOf(typeof(Texture))) {
					if (textureData) {
						textureData.mainTexture = (Texture)dataValue;
					}
				}
				else {
					if (labelData) {
						labelData.text = dataValue.ToString();
					}
					if (textureData && displayType == DisplayType.TextureWithURL) {
						ManagerBase<UIManager>.instance.LoadTexture(dataValue.ToString(), textureData, null);
					}
					if (spriteData && displayType == DisplayType.SpriteName) {
						spriteData.spriteName = dataValue.ToString();
					}
				}
				
				double doubleValue = 0.0F;
				
				// Numeric label text is reformatted by displayType, e.g. int 3 with Ordinal first
				// writes "3", which parses and becomes "3rd".
				if (labelData && displayType != DisplayType.Normal && double.TryParse(labelData.text, out doubleValue)) {
					labelData.text = ToString(doubleValue, displayType, numericFormat);
				}
				
				// Runs last, so hideValue is compared with the final text, e.g. "0 m" rather than
				// "0" for DistanceWithUnit in meters.
				if (labelData && labelData.text == hideValue) {
					labelData.text = string.Empty;
				}
			} catch (Exception e) {
				Debug.LogException(new Exception("UIDisplayData.OnUpdateData() error : '" +  NGUITools.GetHierarchy(gameObject) + "' / '" + e.ToString() + "' !!!"));
			}
		}
		#endregion
		
		#region Co-routines
		/// <summary>
		/// Downloads pictureURL with WWW, waits for it, assigns the texture and disposes the WWW
		/// when the block ends.
		/// </summary>
		public static IEnumerator LoadPicture(string pictureURL, UITexture picture) {
			#pragma warning disable 168
			using (WWW www = new WWW(pictureURL)) {
			#pragma warning restore 168
				yield return www;
				picture.material = null;	// prevent material from being created automatically
				picture.mainTexture = www.texture;
			}
		}
		#endregion
	}
}
