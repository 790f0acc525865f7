/*
 * Wraps a compare category and one untyped object so they can be shown as an entry in a combo box.
 * ToString picks the display text from the category and from the object's runtime kind. Example:
 * category Diagram with the object CmpRanges.All shows the All_Routine resource, while a
 * LadderDiagramModel object shows that diagram's Name. The typed properties each test the object's
 * kind and cast it, giving null or CmpRanges.Null on a mismatch.
 */
using SolmeLin.Core.Models;
using System;

namespace SolmeLin.Shell.Windows
{
    public class Cmp_ComboBoxItem
    {
        private ProjectCompareViewModel.CmpTypes type = ProjectCompareViewModel.CmpTypes.Diagram;
        /// <summary>
        /// Holds a CmpRanges value, a model or an IParams; nothing else records which one, so every
        /// accessor below tests the runtime type.
        /// </summary>
        private object obj = null;

        public Cmp_ComboBoxItem(ProjectCompareViewModel.CmpTypes _type, object _obj)
        {
            type = _type;
            obj = _obj;
        }

        public override string ToString()
        {
            switch(type)
            {
                case ProjectCompareViewModel.CmpTypes.Diagram:
                    switch(Range)
                    {
                        case ProjectCompareViewModel.CmpRanges.All: return SolmeLin.Properties.Resources.All_Routine;
                        case ProjectCompareViewModel.CmpRanges.Current: return SolmeLin.Properties.Resources.Current_Routine;
                        case ProjectCompareViewModel.CmpRanges.Tree: return SolmeLin.Properties.Resources.PoliceTree;
                        // Reached for CmpRanges.Null, which Range returns whenever obj is not a
                        // range. It shows the diagram's name, or the generic Routine text when obj
                        // is not a LadderDiagramModel either.
                        default:return Diagram == null ? SolmeLin.Properties.Resources.Routine : Diagram.Name;
                    }
                case ProjectCompareViewModel.CmpTypes.Funcblock:
                    switch(Range)
                    {
                        case ProjectCompareViewModel.CmpRanges.All: return SolmeLin.Properties.Resources.All_Routine;
                        case ProjectCompareViewModel.CmpRanges.Current: return SolmeLin.Properties.Resources.Current_Routine;
                        case ProjectCompareViewModel.CmpRanges.Tree: return SolmeLin.Properties.Resources.PoliceTree;
                        // Same fallback as the Diagram branch, but it reads the object as a
                        // FuncBlockModel.
                        default: return FuncBlock == null ? SolmeLin.Properties.Resources.FuncBlock : FuncBlock.Name;
                    }
                case ProjectCompareViewModel.CmpTypes.Modbus:
                    // This uses a literal fallback rather than a resource, and the range values
                    // are not consulted for Modbus entries.
                    return Modbus == null ? "Modbus" : Modbus.Name;
                case ProjectCompareViewModel.CmpTypes.Properties:
                    // The text does not depend on obj for this category.
                    return SolmeLin.Properties.Resources.MainWindow_PLC_Settings;
                default:return string.Empty;
            }
        }

        public ProjectCompareViewModel.CmpTypes Type
        {
            get { return type; }
        }

        public ProjectCompareViewModel.CmpRanges Range
        {
            // Because obj is an object, the enum arrives boxed. Null or any non-range object
            // yields CmpRanges.Null, which sends ToString to its default branches.
            get { return (obj is ProjectCompareViewModel.CmpRanges) ? (ProjectCompareViewModel.CmpRanges)obj : ProjectCompareViewModel.CmpRanges.Null; }
        }

        public LadderDiagramModel Diagram
        {
            get { return (obj is LadderDiagramModel) ? (LadderDiagramModel)obj : null; }
        }

        public FuncBlockModel FuncBlock
        {
            get { return (obj is FuncBlockModel) ? (FuncBlockModel)obj : null; }
        }

        public ModbusModel Modbus
        {
            get { return (obj is ModbusModel) ? (ModbusModel)obj : null; }
        }

        public IParams Params
        {
            // ToString never reads this property; it returns null unless obj implements IParams.
            get { return (obj is IParams) ? (IParams)obj : null; }
        }
    }
}
