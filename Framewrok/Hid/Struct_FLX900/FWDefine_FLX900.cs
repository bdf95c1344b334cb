namespace Framewrok.Hid.Struct_FLX900
{
    /// <summary>
    /// Effect codes for the FLX900 device; the numbers are values sent as they are, so they are not
    /// consecutive.
    /// </summary>
    public class FWDefine_FLX900 : FWDefine
    {
        public FWDefine_FLX900()
        {
        }

        public enum  EffectType
        {
            OneColor = 0x0A,
            Rainbow = 0x09,
        }

        /// <summary>
        /// 颜色效果方向选项
        /// </summary>
        public enum EffectDir
        {
            /// <summary>
            /// 向左效果
            /// </summary>
            Left = 0x00,
            /// <summary>
            /// 向右效果
            /// </summary>
            Right = 0x01
        }

        /// <summary>
        /// 效果模式
        /// </summary>
        public enum EffectMode
        {
            /// <summary>
            /// LED 熄灭
            /// </summary>
            LedOff = 0x00,
            /// <summary>
            /// LED 静态
            /// </summary>
            Static = 0x01,
            /// <summary>
            /// LED 呼吸灯
            /// </summary>
            Breathing = 0x02,
            /// <summary>
            /// LED 波频
            /// </summary>
            RainbowWave = 0x03,
            /// <summary>
            /// LED 霓虹流光
            /// </summary>
            Neon = 0x08,
            /// <summary>
            /// LED 雨滴流光
            /// </summary>
            RainDrop = 0x0A,
            /// <summary>
            /// LED 靛澜方圆
            /// </summary>
            PiLi3 = 0x0B,
            /// <summary>
            /// LED 旋转流光
            /// </summary>
            Rotate = 0x0C,
            /// <summary>
            /// LED 消波流光
            /// </summary>
            Scanner = 0x0D,
            /// <summary>
            /// LED 自定义模式
            /// </summary>
            DIY = 0x33
        }




    }
}
