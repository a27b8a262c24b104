namespace Norlenex.Symbols
{
    /// <summary>
    /// 符号类型
    /// </summary>
    public enum SymbolType
    {
        /// <summary>
        /// Negative values are the types handled by the editors themselves; zero and above are text
        /// and the symbol groups.
        /// </summary>
        Common = -3,
        Emoji = -2,//Emojis
        SerialNumber = -1,//序列号
        Text = 0,//静态文本
        /// <summary>
        /// 电工符号
        /// </summary>
        ElectricitySymbol = 1,
        /// <summary>
        /// 电气符号
        /// </summary>
        ElectricalSymbol = 2,
        /// <summary>
        /// 单位
        /// </summary>
        Units = 3,
        /// <summary>
        /// 数字符号
        /// </summary>
        Digital = 4,
        /// <summary>
        /// 数学符号
        /// </summary>
        Mathematics = 5,
        /// <summary>
        /// 括号符号
        /// </summary>
        Brackets = 6,
        /// <summary>
        /// 标点
        /// </summary>
        Punctuation = 7,
        /// <summary>
        /// 箭头
        /// </summary>
        Arrows = 8,
        /// <summary>
        /// 上角标
        /// </summary>
        Superscript = 9,
        /// <summary>
        /// 下角标
        /// </summary>
        Subscript = 10,
        /// <summary>
        /// 俄罗斯字母
        /// </summary>
        Russian = 11,
        /// <summary>
        /// 拼音字母
        /// </summary>
        Pinyin = 12,
        /// <summary>
        /// 拉丁字母
        /// </summary>
        Latin = 13,
        /// <summary>
        /// 制表
        /// </summary>
        Tabulation = 14,
        /// <summary>
        /// 图片
        /// </summary>
        Image = 15,
        /// <summary>
        /// 条码
        /// </summary>
        BarCode = 16
    }
}
