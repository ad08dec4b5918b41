using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxraFen.Drawing
{
    /// <summary>
    /// 圖像過濾器的物件
    /// </summary>
    [Serializable]
    public class DrawFilter
    {
        /// <summary>
        /// 圖像過濾器的名稱
        /// </summary>
        public string Name = "";

        /// <summary>
        /// 圖像過濾器是否累加
        /// </summary>
        public bool Accumulated = false;

        /// <summary>
        /// 圖像過濾器是否啟用
        /// </summary>
        public bool Enabled = true;

        /// <summary>
        /// 更改值
        /// <para>2013/2/17 將泛型參數用陣列傳入</para>
        /// <para>2013/2/12 增加泛型參數來變改值</para>
        /// </summary>
        /// <param name="pValues"></param>
        public virtual void ChangeValue(params object[] pValues)
        {
        }

        /// <summary>
        /// 複製圖像過濾器數值
        /// </summary>
        /// <param name="pFilter"></param>
        public virtual void CopyFilter(DrawFilter pFilter)
        {
        }

        /// <summary>
        /// 套用濾鏡
        /// </summary>
        /// <param name="pDrawItem"></param>
        public virtual void Apply(DrawItem pDrawItem)
        {
        }

        /// <summary>
        /// 套用濾鏡
        /// </summary>
        /// <param name="pImage"></param>
        /// <returns></returns>
        public virtual Bitmap Apply(Bitmap pImage)
        {
            // The default filter does nothing and hands back the same bitmap instance.
            return pImage;
        }

        /// <summary>
        /// 套用前景濾鏡
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="pGraphics"></param>
        /// <param name="pArea"></param>
        /// <param name="pScale"></param>
        /// <param name="pLayerList">圖像集合</param>
        public virtual void ApplyBeforeFilter(Bitmap pImage, Graphics pGraphics, RectangleF pArea, float pScale, List<DrawItem.DrawImageLayer> pLayerList)
        {
        }

        /// <summary>
        /// 套用字後景濾鏡
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="pGraphics"></param>
        /// <param name="pArea"></param>
        /// <param name="pScale"></param>
        /// <param name="pLayerList">圖像集合</param>
        public virtual void ApplyAfterFilter(Bitmap pImage, Graphics pGraphics, RectangleF pArea, float pScale, List<DrawItem.DrawImageLayer> pLayerList)
        {
        }

        /// <summary>
        /// 套用後景濾鏡
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="pGraphics"></param>
        /// <param name="pArea"></param>
        /// <param name="pScale"></param>
        /// <param name="pLayerList">圖像集合</param>
        public virtual void ApplyAfterDrawImage(Bitmap pImage, Graphics pGraphics, RectangleF pArea, float pScale, List<DrawItem.DrawImageLayer> pLayerList)
        {
        }

        /// <summary>
        /// 複製圖像過濾器的屬性
        /// </summary>
        /// <returns></returns>
        public virtual DrawFilter Clone()
        {
            // The base clone returns a new filter with default fields; Name, Accumulated and
            // Enabled are not copied, so subclasses must override this to keep their state.
            return new DrawFilter();
        }

        /// <summary>
        /// 增加圖像過濾器的值
        /// </summary>
        /// <param name="pFilter"></param>
        public virtual void AddFilterValue(DrawFilter pFilter)
        {
        }

        /// <summary>
        /// 暫存目前預覽狀態值
        /// </summary>
        public virtual void KeepTempValue()
        {
        }

        /// <summary>
        /// 取消暫存值，還原暫存值
        /// </summary>
        public virtual void CleanTempValue()
        {
        }
    }
}
