/*
 * Creates an IdrefUnitView for either a diagnostic layer or a comparam spec. Layers go through the
 * visitor: the create method clears a field, the layer's Accept calls the override for its kind,
 * and the view built there is returned; a comparam spec skips the visit and is wrapped directly.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefUnitView : VDiagLayerVisitor
    {
        private IdrefUnitView mpIdrefUnitView;

        public OpBuildIdrefUnitView()
        {
            mpIdrefUnitView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefUnitView = new IdrefUnitView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefUnitView = new IdrefUnitView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefUnitView = new IdrefUnitView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefUnitView = new IdrefUnitView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefUnitView = new IdrefUnitView(iEcuVariant);
        }

        public IdrefUnitView CreateIdrefUnitView(VOdxElement iOdxElement)
        {
            // Tested in order, a diagnostic layer first and then a VComparamSpec; any other type,
            // or null, returns null. Each cast picks the typed overload at compile time, so
            // neither branch calls this method again.
            if (iOdxElement is VDiagLayer)
            {
                return CreateIdrefUnitView(iOdxElement as VDiagLayer);
            }
            else if (iOdxElement is VComparamSpec)
            {
                return CreateIdrefUnitView(iOdxElement as VComparamSpec);
            }
            return null;
        }

        public IdrefUnitView CreateIdrefUnitView(VDiagLayer iDiagLayer)
        {
            mpIdrefUnitView = null;
            iDiagLayer.Accept(this);
            return mpIdrefUnitView;
        }

        public IdrefUnitView CreateIdrefUnitView(VComparamSpec iComparamSpec)
        {
            // No shared field is used here, so this path does not depend on the visit state.
            return new IdrefUnitView(iComparamSpec);
        }

        public void DestroyIdrefUnitView(IdrefUnitView iIdrefUnitView)
        {
            iIdrefUnitView = null;
        }
    }
}
