/*
 * Turns a diagnostic layer into an IdrefEnvDataDescView: the create method runs the layer's Accept
 * with this visitor, and the override for the layer's concrete type (ECU shared data, protocol,
 * functional group, base or ECU variant) stores a view built from it. Each call empties the stored
 * view first and returns whatever the visit left.
 */
using System;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
    [Serializable]
    public class OpBuildIdrefEnvDataDescView : VDiagLayerVisitor
    {
        /// <summary>
        /// Set only by the Visit overrides and read only by the create method, so one instance
        /// serves one create call at a time.
        /// </summary>
        private IdrefEnvDataDescView mpIdrefEnvDataDescView;

        public OpBuildIdrefEnvDataDescView()
        {
            mpIdrefEnvDataDescView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData)
        {
            mpIdrefEnvDataDescView = new IdrefEnvDataDescView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol)
        {
            mpIdrefEnvDataDescView = new IdrefEnvDataDescView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup)
        {
            mpIdrefEnvDataDescView = new IdrefEnvDataDescView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant)
        {
            mpIdrefEnvDataDescView = new IdrefEnvDataDescView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant)
        {
            mpIdrefEnvDataDescView = new IdrefEnvDataDescView(iEcuVariant);
        }

        public IdrefEnvDataDescView CreateEnvDataDescView(VOdxElement iOdxElement)
        {
            // Elements of other types, and null, fail this test and return null.
            if (iOdxElement is VDiagLayer)
            {
                return CreateEnvDataDescView(iOdxElement as VDiagLayer);
            }
            return null;
        }

        public IdrefEnvDataDescView CreateEnvDataDescView(VDiagLayer iDiagLayer)
        {
            mpIdrefEnvDataDescView = null;
            iDiagLayer.Accept(this);
            return mpIdrefEnvDataDescView;
        }

        public void DestroyEnvDataDescView(IdrefEnvDataDescView iEnvDataDescView)
        {
            iEnvDataDescView = null;
        }
    }
}
