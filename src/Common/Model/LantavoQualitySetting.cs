namespace De.Lantavo.Common.Model
{
    public class LantavoQualitySetting
    {
        public bool AdaptiveBlackWhitePoint { get; set; }
        public int BlackPoint { get; set; }
        public int WhitePoint { get; set; }
        /// <summary>
        /// Black and white pages have no grey levels to adapt.
        /// </summary>
        public bool NeedAdaptiveCalculation(LantavoColorMode colorMode)
        {
            return AdaptiveBlackWhitePoint && colorMode != LantavoColorMode.BlackWhite;
        }
    }
}
