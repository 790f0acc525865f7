using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using SolmeLin.Global;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 子程序插入器：从程序旁的插件库载入ILadExSubCreator，把条目生成的子程序加入工程。
    /// 插件库引用本程序，本程序只能在运行时载入它。
    /// </summary>
    public static class LadExSubCreators
    {
        /// <summary>
        /// 插件库的文件名，放在SolmeLin.exe旁边
        /// </summary>
        public const string PluginFileName = "Draverio.DALVATO.dll";

        /// <summary>
        /// 要插入子程序的工程，插件按它的设备调整选项；由Load设置
        /// </summary>
        public static IProjectModel Project { get; set; }

        /// <summary>
        /// 载入目录中的插件库，为其中每个公开、非抽象、有无参构造函数的ILadExSubCreator类各建一个实例。
        /// 没有插件库时返回空表。
        /// </summary>
        /// <param name="directory">插件库所在目录</param>
        /// <param name="project">要插入子程序的工程</param>
        public static IList<ILadExSubCreator> Load(string directory, IProjectModel project)
        {
            // Set before any early return, so it always refers to the last project passed in.
            Project = project;
            var creators = new List<ILadExSubCreator>();
            // A null directory yields just the file name, which is resolved against the current
            // directory.
            string path = Path.Combine(directory ?? string.Empty, PluginFileName);
            if (!File.Exists(path)) return creators;
            // Failures to load the file itself reach the caller.
            Assembly assembly = Assembly.LoadFrom(path);
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // 依赖缺失的类型（如没有界面库时的控件）跳过，其余照常使用
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types)
            {
                if (!type.IsPublic || type.IsAbstract || !typeof(ILadExSubCreator).IsAssignableFrom(type)) continue;
                // Only public parameterless constructors count. Each call to Load creates fresh
                // instances.
                if (type.GetConstructor(Type.EmptyTypes) == null) continue;
                creators.Add((ILadExSubCreator)Activator.CreateInstance(type));
            }
            return creators;
        }

        /// <summary>
        /// 由条目生成子程序并加入工程：每个NETWORK行开始一个网络，其余每行按LadderUnitModel.Parse解析成一个指令；
        /// 条目的ValueComments成为对应软元件的注释。
        /// </summary>
        /// <param name="project">工程</param>
        /// <param name="create">条目，Name为空时用DefaultName</param>
        /// <returns>新的子程序</returns>
        /// <exception cref="ArgumentException">名称为空或已有同名的程序</exception>
        /// <exception cref="FormatException">有不能解析的指令</exception>
        public static LadderDiagramModel AddSubRoutine(ProjectModel project, ILadExSubCreate create)
        {
            // A blank Name falls back to DefaultName. The result is trimmed, and a null or blank
            // DefaultName ends in the exception below.
            string name = (string.IsNullOrWhiteSpace(create.Name) ? create.DefaultName : create.Name)?.Trim();
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException(Properties.Resources.Message_Name_Needed);
            // Exact, case-sensitive comparison with the trimmed name.
            if (project.Diagrams.Any(d => d.Name == name))
                throw new ArgumentException(string.Format("{0} {1}", Properties.Resources.Message_Subroutine_Exist, name));
            var diagram = new LadderDiagramModel(project, name, false);
            var networks = new List<LadderNetworkModel>();
            var units = new List<List<LadderUnitModel>>();
            foreach (string[] line in create.GetStlList())
            {
                if (line == null || line.Length == 0) continue;
                if (line[0] == "NETWORK")
                {
                    // The n in {"NETWORK", n} is ignored. IDs are 0, 1, 2 in order of appearance.
                    networks.Add(new LadderNetworkModel(diagram, networks.Count));
                    units.Add(new List<LadderUnitModel>());
                    continue;
                }
                // POP只结束并联输出的栈，梯形图中没有对应的元件
                if (line[0] == "POP") continue;
                // Instructions before any NETWORK line go into an implicit network 0.
                if (networks.Count == 0)
                {
                    networks.Add(new LadderNetworkModel(diagram, 0));
                    units.Add(new List<LadderUnitModel>());
                }
                // Operands are joined with spaces before parsing, so {"LD", "X0"} becomes "LD X0".
                units[units.Count - 1].Add(LadderUnitModel.Parse(networks[networks.Count - 1], string.Join(" ", line)));
            }
            for (int i = 0; i < networks.Count; i++)
                _PlaceUnits(networks[i], units[i]);
            // The new networks replace whatever the diagram already had, and they are placed
            // before this point.
            diagram.ReplaceN(diagram.Children.ToArray(), networks);
            project.Diagrams.Add(diagram);
            foreach (IGrouping<string, string> comments in create.ValueComments)
            {
                // Addresses the ValueManager does not know map to EmptyInfo and are skipped.
                ValueInfo info = project.ValueManager[comments.Key];
                // Duplicates and empty texts are dropped. For example, D100 with {"speed",
                // "speed", "max"} gets "speed max". An empty result leaves the existing comment
                // untouched.
                string comment = string.Join(" ", comments.Where(c => !string.IsNullOrEmpty(c)).Distinct());
                if (info != project.ValueManager.EmptyInfo && comment.Length > 0)
                    info.Comment = comment;
            }
            project.InvokeModify(diagram);
            return diagram;
        }

        /// <summary>
        /// 排布一个网络：开头的触点串联在第一行，其余指令是并联输出，各占一行放在最右一格；
        /// 触点与输出之间用横线相连，输出的各行由输出左侧的竖线连起来
        /// </summary>
        private static void _PlaceUnits(LadderNetworkModel network, IList<LadderUnitModel> units)
        {
            int contacts = 0;
            // Only the leading run of contacts goes on row 0 at columns 0, 1, 2 and so on. Any
            // unit after the first non-contact is placed as an output.
            while (contacts < units.Count && units[contacts].Shape == LadderUnitModel.Shapes.Contact)
            {
                units[contacts].X = contacts;
                units[contacts].Y = 0;
                network.Add(units[contacts]);
                contacts++;
            }
            // With no outputs (including an empty list), no lines are drawn.
            if (contacts == units.Count) return;
            // Outputs sit in the last column, or just after the contacts if those already reach
            // it. For example, with capacity 10 and 3 contacts, outx is 9 and horizontal lines
            // fill x=3..8. The minimum of 1 keeps outx-1 from going negative.
            int outx = Math.Max(1, Math.Max(contacts, GlobalSetting.LadderXCapacity - 1));
            for (int x = contacts; x < outx; x++)
                network.Add(new LadderUnitModel(network, LadderUnitModel.Types.HLine) { X = x, Y = 0 });
            for (int i = contacts; i < units.Count; i++)
            {
                int y = i - contacts;
                units[i].X = outx;
                units[i].Y = y;
                network.Add(units[i]);
                if (y > 0)
                    network.AddV(new LadderUnitModel(network, LadderUnitModel.Types.VLine) { X = outx - 1, Y = y - 1 });
            }
        }
    }
}
