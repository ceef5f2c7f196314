/*
 * Wraps a diagnostic layer in an IdrefDiagVariableView chosen by double dispatch: the create
 * method passes this visitor to the layer's Accept, and the Visit override for the layer's
 * concrete kind stores a new view built from that layer, which the create method then returns.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefDiagVariableView : VDiagLayerVisitor
    {
        /// <summary>
        /// Only channel from the Visit overrides back to the create method, so calls on one
        /// instance must not overlap.
        /// </summary>
        private IdrefDiagVariableView mpIdrefDiagVariableView;

        public OpBuildIdrefDiagVariableView()
        {
            mpIdrefDiagVariableView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefDiagVariableView = new IdrefDiagVariableView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefDiagVariableView = new IdrefDiagVariableView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefDiagVariableView = new IdrefDiagVariableView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefDiagVariableView = new IdrefDiagVariableView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefDiagVariableView = new IdrefDiagVariableView(iEcuVariant);
        }

        public IdrefDiagVariableView CreateDiagVariableView(VDiagLayer iDiagLayer)
        {
            // Cleared first so a layer whose Accept reaches none of these overrides gives null
            // rather than the previous call's view.
            mpIdrefDiagVariableView = null;
            iDiagLayer.Accept(this);
            return mpIdrefDiagVariableView;
        }

        public void DestroyDiagVariableView(IdrefDiagVariableView iDiagVariableView)
        {
            iDiagVariableView = null;
        }
    }
}
