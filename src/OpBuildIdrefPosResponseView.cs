/*
 * Creates an IdrefPosResponseView for whichever diagnostic layer it is given: the layer accepts
 * this visitor, the matching override builds a view from that layer into a field, and the create
 * method hands that field back. Callers holding only a VOdxElement get null unless the element is
 * a diagnostic layer.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefPosResponseView : VDiagLayerVisitor
    {
        private IdrefPosResponseView mpIdrefPosResponseView;

        public OpBuildIdrefPosResponseView()
        {
            mpIdrefPosResponseView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefPosResponseView = new IdrefPosResponseView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefPosResponseView = new IdrefPosResponseView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefPosResponseView = new IdrefPosResponseView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefPosResponseView = new IdrefPosResponseView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefPosResponseView = new IdrefPosResponseView(iEcuVariant);
        }

        public IdrefPosResponseView CreateIdrefPosResponseView(VOdxElement iOdxElement)
        {
            if (iOdxElement is VDiagLayer)
            {
                return CreateIdrefPosResponseView(iOdxElement as VDiagLayer);
            }
            return null;
        }

        public IdrefPosResponseView CreateIdrefPosResponseView(VDiagLayer iDiagLayer)
        {
            // Emptying the field first keeps a stale view from an earlier call from being returned
            // when the layer reaches no override here.
            mpIdrefPosResponseView = null;
            // A null iDiagLayer throws at this call; the VOdxElement overload never passes null,
            // because its type test rejects it.
            iDiagLayer.Accept(this);
            return mpIdrefPosResponseView;
        }

        public void DestroyIdrefPosResponseView(IdrefPosResponseView iIdrefPosResponseView)
        {
            iIdrefPosResponseView = null;
        }
    }
}
