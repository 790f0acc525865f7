using System.Xml.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 一组可复制、可保存的参数。
    /// </summary>
    public interface IParams
    {
        /// <summary>
        /// 复制一份没有父级的参数。
        /// </summary>
        IParams Clone();

        /// <summary>
        /// 从同类参数复制数值，其他类型不理会。
        /// </summary>
        void Load(IParams iparams);

        /// <summary>
        /// 参数是否有效。
        /// </summary>
        bool CheckParams();

        void Save(XElement xele);

        void Load(XElement xele);
    }
}
