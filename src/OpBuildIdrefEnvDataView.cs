/*
 * Builds an IdrefEnvDataView from a diagnostic layer by letting the layer dispatch to the matching
 * Visit override, which fills a field the create method returns; unlike several of the other
 * builders, it takes only a VDiagLayer, not a general ODX element.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefEnvDataView : VDiagLayerVisitor
    {
        private IdrefEnvDataView mpIdrefEnvDataView;

        public OpBuildIdrefEnvDataView()
        {
            mpIdrefEnvDataView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefEnvDataView = new IdrefEnvDataView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefEnvDataView = new IdrefEnvDataView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefEnvDataView = new IdrefEnvDataView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefEnvDataView = new IdrefEnvDataView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefEnvDataView = new IdrefEnvDataView(iEcuVariant);
        }

        public IdrefEnvDataView CreateEnvDataView(VDiagLayer iDiagLayer)
        {
            // Reset so the result reflects only this visit; a layer kind not overridden here then
            // yields null.
            mpIdrefEnvDataView = null;
            // Throws if iDiagLayer is null, since there is no type test in front of it.
            iDiagLayer.Accept(this);
            return mpIdrefEnvDataView;
        }

        public void DestroyEnvDataView(IdrefEnvDataView iEnvDataView)
        {
            iEnvDataView = null;
        }
    }
}
