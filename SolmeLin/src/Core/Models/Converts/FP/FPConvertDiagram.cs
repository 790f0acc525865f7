/*
 * Pairs one FP ladder source with a target ladder diagram model. The constructor first grows the
 * target until it has at least as many networks as the source has children. It then wraps each
 * source network and the target network at the same index in an FPConvertNetwork. Convert runs
 * those pairs in source order.
 */
using System.Collections.Generic;
using System.Linq;
using SolmeLin.Utility.Files.FP;

namespace SolmeLin.Core.Models.Converts.FP
{
    public class FPConvertDiagram
    {
        #region DataSource
        private FPConvertProject parent;
        public FPConvertProject Parent
        {
            get { return parent; }
        }
        private FPLadder source;
        public FPLadder Source
        {
            get { return source; }
        }
        private LadderDiagramModel target;
        public LadderDiagramModel Target
        {
            get { return target; }
        }
        private List<FPConvertNetwork> networks;
        public IList<FPConvertNetwork> Networks
        {
            get { return networks; }
        }
        #endregion

        #region ConstructorAndDeconstructor
        public FPConvertDiagram(FPConvertProject _parent, FPLadder _source, LadderDiagramModel _target)
        {
            parent = _parent;
            source = _source;
            target = _target;
            networks = new List<FPConvertNetwork>();
            // The loop repeats until the count check holds, so the indexing into target.Children
            // below stays in range; a target that already has more networks keeps the extras, and
            // they get no pair.
            while (target.NetworkCount < source.Children.Count())
                target.AddNMore(target.NetworkCount, source.Children.Count() - target.NetworkCount);
            for (int i = 0; i < source.Children.Count(); i++)
            {
                FPConvertNetwork _n =  new FPConvertNetwork(this, source.Children[i], target.Children[i]);
                networks.Add(_n);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The pairs are fixed at construction, so source networks added afterwards are not
        /// converted.
        /// </summary>
        public void Convert()
        {
            foreach (FPConvertNetwork _network in networks)
                _network.Convert();
        }
        #endregion
    }
}
