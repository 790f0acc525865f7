using System;
using System.Linq;
using Draverio.DALVATO;
using Draverio.DALVATO.Curves;
using Draverio.DALVATO.Flys;
using Draverio.DALVATO.Follows;
using Draverio.DALVATO.Frees;
using SolmeLin.Core.Models;
using SolmeLin.Device;

namespace Draverio.DALVATO.Example
{
    /// <summary>
    /// Does the host's part without the editor: sets up each E-CAM profile kind and the TECAM
    /// attribute table, prints the instruction lines of their subroutines and adds them to a new
    /// project the way SolmeLin's "New Subroutine from Template" does.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var fly = new FlyParams { ParaAddr = 100, DataAddr = 200, XTotalLen = 800, SyncDegree = 20, KnifeNumber = 2, CurveType = Enum_LineType.Polygen3, SyncStartX = 100, SyncStartDegree = 45, StartVelocity = 1 };
            var follow = new FollowParams { ParaAddr = 300, DataAddr = 400, XTotalLen = 1200, XAcceLen = 150, XSyncLen = 300, XDeceLen = 150 };
            var free = new FreeParams { ParaAddr = 500, DataAddr = 600, IsMM = true };
            // The lines below index KeyPoints[1] and [2], so this call must leave at least three
            // key points.
            free.AddRight(free.KeyPoints[0]);
            // First throws if LineTypeList has no Sin entry, and the same holds for Polygen3 on
            // the next line.
            free.KeyPoints[1].LineType = free.LineTypeList.First(t => t.E == Enum_LineType.Sin);
            free.KeyPoints[2].LineType = free.LineTypeList.First(t => t.E == Enum_LineType.Polygen3);
            var mid = new MidParams { ParaAddr = 700, DataAddr = 800, MiddleIndex = 3 };
            mid.AddRight(mid.MidPoints[0]);
            mid.MidPoints[1].Y = 6000;
            var table = new DALVATOAttributeParams { DataParamsAddr = 1000, StatusBitAddr = 100 };
            // Single throws unless the table holds exactly one attribute of this kind.
            table.Attributes.Single(a => a.E == Enum_DALVATOParamsAttributeItem.D106_ZeroSignalFix).Float = 0.5f;
            table.Attributes.Single(a => a.E == Enum_DALVATOParamsAttributeItem.M6_DataHolding).Data = 1;

            var project = new ProjectModel(null, "Example", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            foreach (ILadExSubCreator creator in new ILadExSubCreator[] { fly, follow, free, mid, table })
            {
                foreach (ILadExSubCreate create in creator.GetCreates())
                {
                    // Every create from one creator gets the same name, the creator's class name,
                    // e.g. "FlyParams".
                    create.Name = creator.GetType().Name;
                    Console.WriteLine("=== {0}: {1}", create.Name, create.Description);
                    foreach (string[] line in create.GetStlList())
                        Console.WriteLine("    " + string.Join(" ", line));
                    LadderDiagramModel diagram = LadExSubCreators.AddSubRoutine(project, create);
                    // Counts only the comments whose key now has a ValueManager entry other than
                    // EmptyInfo.
                    Console.WriteLine("    -> subroutine {0}: {1} network(s), {2} commented value(s)",
                        diagram.Name, diagram.NetworkCount, create.ValueComments.Count(g => project.ValueManager[g.Key] != project.ValueManager.EmptyInfo));
                }
            }
        }
    }
}
