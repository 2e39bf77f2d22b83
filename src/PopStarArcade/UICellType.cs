/*
 * Picks a board cell's sprite name from its cell type, star type and weather; each setter redraws
 * only when its value actually changes. Weather cells read the weather table and all other cells
 * read the colour table indexed by star type.
 */
using UnityEngine;

namespace PopStarArcade
{
    public class UICellType : MonoBehaviour
    {
        /// <summary>
        /// Indexed directly by starType, so type 0 maps to an empty name and the default table
        /// covers types 0 to 5.
        /// </summary>
        public string[] normalCellNames = new string[6]
        {
            string.Empty, "Icon_Block_Blue", "Icon_Block_Green", "Icon_Block_Purple", "Icon_Block_Red", "Icon_Block_Yellow"
        };

        public string[] weatherCellNames = new string[3]
        {
            string.Empty, "Block_Icon_Rain", "Block_Icon_Snow"
        };

        private GameCellType mCellType;
        private int mStarType;
        private WeatherEffect mWeather;

        /// <summary>
        /// Refresh does nothing until Awake has found a UISprite on this object.
        /// </summary>
        private UISprite spriteCell;

        public GameCellType cellType
        {
            get
            {
                return mCellType;
            }
            set
            {
                if (mCellType == value) return;

                mCellType = value;
                Refresh();
            }
        }

        public int starType
        {
            get
            {
                return mStarType;
            }
            set
            {
                if (mStarType == value) return;

                mStarType = value;
                Refresh();
            }
        }

        public WeatherEffect weather
        {
            get
            {
                return mWeather;
            }
            set
            {
                if (mWeather == value) return;

                mWeather = value;
                Refresh();
            }
        }

        private void Awake()
        {
            if (!spriteCell)
            {
                spriteCell = GetComponent<UISprite>();
            }
        }

        public void Refresh()
        {
            if (!spriteCell) return;

            if (cellType == GameCellType.Weather)
            {
                if (weather == WeatherEffect.None)
                {
                    // A weather cell with no effect still shows the rain sprite.
                    spriteCell.spriteName = weatherCellNames[(int)WeatherEffect.Rain];
                }
                else
                {
                    // The enum value is the table index, so the table order must follow the
                    // WeatherEffect values.
                    spriteCell.spriteName = weatherCellNames[(int)weather];
                }
            }
            else
            {
                spriteCell.spriteName = normalCellNames[starType];
            }
        }
    }
}
