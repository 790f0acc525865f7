using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// A pair of compared params
    /// 两个相比较对象参数的结构
    /// </summary>
    public class CompareParamsPair : ICompareParamsPair, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Whether this pair is disposed.
        /// 这一个比较对是否已经被释放
        /// </summary>
        private bool isdisposed;
        /// <summary>
        /// Becomes true on the first Dispose and stays true; after that, Name, Value1 and Value2
        /// return null.
        /// </summary>
        public bool IsDisposed { get { return isdisposed; } }

        /// <summary>
        /// For INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Property name and value

        /// <summary>
        /// Name of the property that is compared
        /// 冗余的参数类型属性
        /// </summary>
        private string name;

        /// <summary>
        /// Value of property that in object1
        /// 冗余的参数值一属性
        /// </summary>
        private string value1;

        /// <summary>
        /// Value of property that in object2
        /// 冗余的参数值二属性
        /// </summary>
        private string value2;
        #endregion

        #region Properties that be used for binding

        /// <summary>
        /// These are set only by the constructor and have no setters. PropertyChanged is never
        /// raised in this class, so bindings see the initial values only.
        /// </summary>
        public string Name { get { return name; } }

        public string Value1 { get { return value1; } }

        public string Value2 { get { return value2; } }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for CompareParamsPair
        /// CompareParamsPair的构造函数
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_value1"></param>
        /// <param name="_value2"></param>
        public CompareParamsPair(string _name, string _value1, string _value2)
        {
            name = _name;
            value1 = _value1;
            value2 = _value2;
        }
        #endregion

        #region Dispose Function

        /// <summary>
        /// Dispose the resources after no longer use this
        /// 在不再使用这一对时，释放引用的资源，以便停止事件
        /// </summary>
        public void Dispose()
        {
            // Calls after the first do nothing.
            if (isdisposed)
                return;

            isdisposed = true;
            name = null;
            value1 = null;
            value2 = null;
        }
        #endregion
    }
}
