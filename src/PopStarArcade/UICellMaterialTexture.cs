/*
 * Sets a texture slot on this object's material to match the star type of the nearest parent cell,
 * with one texture array for star cells and another for all other cells. Update checks the cell
 * each frame and reapplies only when the star type changes. Disabling restores the texture
 * captured in Awake, and destruction frees this object's material copy.
 */
using UnityEngine;

namespace PopStarArcade
{
    public class UICellMaterialTexture : MonoBehaviour
    {
        public string materialTextureName;
        public Texture[] starTextures = new Texture[0];
        public Texture[] noStarTextures = new Texture[0];

        private int mStarType;
        private Texture mOriginalTexture;

        protected PSACell mCell;
        protected Renderer mRenderer;
        protected Material mMaterial;

        protected virtual void Awake()
        {
            mRenderer = renderer;
            if (!mRenderer)
            {
                enabled = false;
                return;
            }

            // Reading Renderer.material creates a copy owned by this object, which is why
            // OnDestroy destroys it.
            mMaterial = mRenderer.material;
            if (mMaterial)
            {
                mOriginalTexture = mMaterial.GetTexture(materialTextureName);
            }
        }

        protected virtual void OnEnable()
        {
            // The search starts at the parent; with no cell found the component disables itself.
            mCell = NGUITools.FindInParents<PSACell>(transform.parent);
            if (!mCell)
            {
                enabled = false;
                return;
            }

            RefreshCellInfo();
        }

        protected virtual void OnDisable()
        {
            if (mMaterial)
            {
                mMaterial.SetTexture(materialTextureName, mOriginalTexture);
            }
        }

        protected virtual void OnDestroy()
        {
            if (mMaterial)
            {
                Destroy(mMaterial);
            }
        }

        protected virtual void Update()
        {
            if (!mCell) return;

            if (mStarType != mCell.cellInfo.starType)
            {
                RefreshCellInfo();
            }
        }

        public void RefreshCellInfo()
        {
            mStarType = mCell.cellInfo.starType;

            Texture tex;
            if (mCell.cellInfo.cellType == GameCellType.Star)
            {
                // Star types start at 1, so type n uses index n-1; type 3 uses starTextures[2],
                // while 0 or a type past the array end clears the texture.
                if (mStarType <= 0 || mStarType - 1 >= starTextures.Length)
                {
                    tex = null;
                }
                else
                {
                    tex = starTextures[mStarType - 1];
                }
            }
            else
            {
                if (mStarType <= 0 || mStarType - 1 >= noStarTextures.Length)
                {
                    tex = null;
                }
                else
                {
                    tex = noStarTextures[mStarType - 1];
                }
            }

            mMaterial.SetTexture(materialTextureName, tex);
        }
    }
}
