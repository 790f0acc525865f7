using System.Windows.Input;

namespace SolmeLin.Global
{
    /// <summary>
    /// 三键快捷键的第二部分：先按下共同的前导键（Ctrl+K），再按这个键
    /// </summary>
    public class KeyPartTwo
    {
        /// <summary>所有三键快捷键共同的前导修饰键</summary>
        public const ModifierKeys LeadModifiers = ModifierKeys.Control;
        /// <summary>所有三键快捷键共同的前导键</summary>
        public const Key LeadKey = Key.K;

        private Key key;

        public KeyPartTwo(Key _key)
        {
            key = _key;
        }

        public Key Key { get { return key; } }

        /// <summary>
        /// 是否为前导键（Ctrl+K）
        /// </summary>
        public static bool AssertPartOne(ModifierKeys modifiers, Key _key)
        {
            // Modifiers must match exactly, so Ctrl+Shift+K is not the lead key.
            return modifiers == LeadModifiers && _key == LeadKey;
        }

        /// <summary>
        /// 前导键之后按下的键是否就是这个快捷键的第二部分
        /// </summary>
        public bool AssertPartTwo(Key _key)
        {
            // Modifiers held with the second key are not checked.
            return _key == key;
        }

        /// <summary>
        /// 显示为"Ctrl+K, B"
        /// </summary>
        public override string ToString()
        {
            // Uses the Key enum names, so a digit key shows as D1 rather than 1.
            return string.Format("Ctrl+{0}, {1}", LeadKey, key);
        }
    }
}
