/*
 * Builds an IdrefTableRowView for a diagnostic layer: the create method clears a field, lets the
 * layer's Accept call the Visit override for its kind, which stores a view of that layer, and
 * returns the field. It accepts only a VDiagLayer, with no VOdxElement entry point.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefTableRowView : VDiagLayerVisitor
    {
        private IdrefTableRowView mpIdrefTableRowView;

        public OpBuildIdrefTableRowView()
        {
            mpIdrefTableRowView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefTableRowView = new IdrefTableRowView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefTableRowView = new IdrefTableRowView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefTableRowView = new IdrefTableRowView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefTableRowView = new IdrefTableRowView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefTableRowView = new IdrefTableRowView(iEcuVariant);
        }

        public IdrefTableRowView CreateTableRowView(VDiagLayer iDiagLayer)
        {
            // A layer type these five overrides do not cover leaves the field null, so the caller
            // must handle a null result.
            mpIdrefTableRowView = null;
            iDiagLayer.Accept(this);
            return mpIdrefTableRowView;
        }

        public void DestroyTableRowView(IdrefTableRowView iTableRowView)
        {
            iTableRowView = null;
        }
    }
}
