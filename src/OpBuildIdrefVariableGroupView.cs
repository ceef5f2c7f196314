/*
 * Builds an IdrefVariableGroupView for a diagnostic layer through double dispatch: the layer's
 * Accept selects the Visit override for its kind, which constructs the view from that layer into a
 * field the create method then returns.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefVariableGroupView : VDiagLayerVisitor
    {
        private IdrefVariableGroupView mpIdrefVariableGroupView;

        public OpBuildIdrefVariableGroupView()
        {
            mpIdrefVariableGroupView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefVariableGroupView = new IdrefVariableGroupView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefVariableGroupView = new IdrefVariableGroupView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefVariableGroupView = new IdrefVariableGroupView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefVariableGroupView = new IdrefVariableGroupView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefVariableGroupView = new IdrefVariableGroupView(iEcuVariant);
        }

        public IdrefVariableGroupView CreateVariableGroupView(VDiagLayer iDiagLayer)
        {
            // Cleared so each call starts empty; a null return means the layer reached none of the
            // five overrides.
            mpIdrefVariableGroupView = null;
            // A null iDiagLayer throws here; there is no type test or VOdxElement overload in this
            // class.
            iDiagLayer.Accept(this);
            return mpIdrefVariableGroupView;
        }

        public void DestroyVariableGroupView(IdrefVariableGroupView iVariableGroupView)
        {
            iVariableGroupView = null;
        }
    }
}
