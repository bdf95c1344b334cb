using System.Drawing;

namespace Framewrok.Hid.Struct_FLX900
{
    /// <summary>
    /// Lighting state for the FLX900; the two-element arrays hold one value per lighting zone.
    /// </summary>
    public class LightingData_FLX900
    {
        public int iBrightness;    // 灯光亮度
        public int iTempo;     // 灯光跳动速度
        public int iSelColor;       // 选择颜色（当ColorType = OneColor时使用）
        public Color RectColor;    // 满屏颜色
        public Color[] CircleColor = new Color[StructDefine_FLX900.COLOR_NUM]; // 跳圈颜色
        public bool[] ShowCircleColor = new bool[StructDefine_FLX900.COLOR_NUM]; // 是否显示跳圈

        public Color[] btnKeyColor = new Color[StructDefine_FLX900.KEY_NUM];

        /// <summary>
        /// Order matters: the comment's 0 to 5 numbering matches the declaration order of
        /// EffectModeKind.
        /// </summary>
        public EffectModeKind[] effMode = new EffectModeKind[StructDefine_FLX900.KEY_NUM];      // 效果动态类型(0~5: Static, Breathing, Neon, Scanner, DIY, LedOff)
        public EffectColorType[] effColorType = new EffectColorType[StructDefine_FLX900.KEY_NUM];  // 效果颜色值类型(0,1: OneColor, Rainbow)
        public bool[] effLed = new bool[StructDefine_FLX900.KEY_NUM];

        public enum EffectModeKind
		{
			Static,		//静态
			Breathing,	//呼吸
			Neon,		//霓虹闪烁
			Scanner,    //扫描

			DIY,        //自定义模式
            LedOff      //指示灯常暗
        }

		public enum EffectColorType
		{
			OneColor = 0,
			Rainbow = 1
		}

        public LightingData_FLX900()
        {
        }
    }
}
