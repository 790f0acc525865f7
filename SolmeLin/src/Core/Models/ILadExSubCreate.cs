using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 可插入工程的子程序条目：程序由GetStlList生成，插入时按ValueComments给软元件加注释
    /// </summary>
    public interface ILadExSubCreate : INotifyPropertyChanged
    {
        /// <summary>用户指定的子程序名，为空时使用DefaultName</summary>
        string Name { get; set; }
        /// <summary>默认的子程序名</summary>
        string DefaultName { get; }
        /// <summary>条目在插入对话框中所属的目录</summary>
        string DirectoryPath { get; }
        /// <summary>条目的描述</summary>
        string Description { get; }
        /// <summary>软元件地址（如D100）到注释</summary>
        ILookup<string, string> ValueComments { get; }
        /// <summary>软元件地址到更改名</summary>
        ILookup<string, string> ValueLabels { get; }
        /// <summary>
        /// 生成程序的指令表：每项为指令名和各操作数，{"NETWORK", n}开始第n个网络
        /// </summary>
        IEnumerable<string[]> GetStlList();
    }
}
