/*
 * Builds an IdrefBasicStructureView for a diag layer by double dispatch. CreateBasicStructureView
 * clears the result field, lets the layer call back into one of the five Visit overrides through
 * Accept, and returns whatever view that override stored, built with the constructor matching the
 * layer's concrete type.
 */
using System;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews {

    [Serializable]
    public class OpBuildIdrefBasicStructureView : VDiagLayerVisitor {
        /// <summary>
        /// Result slot written by the Visit overrides and read back by CreateBasicStructureView;
        /// one instance holds only the latest view built.
        /// </summary>
        private IdrefBasicStructureView mpIdrefBasicStructureView;

        public OpBuildIdrefBasicStructureView() {
            mpIdrefBasicStructureView = null;
        }

        public override void VisitEcuSharedData(VEcuSharedData iEcuSharedData) {
            mpIdrefBasicStructureView = new IdrefBasicStructureView(iEcuSharedData);
        }

        public override void VisitProtocol(VProtocol iProtocol) {
            mpIdrefBasicStructureView = new IdrefBasicStructureView(iProtocol);
        }

        public override void VisitFunctionalGroup(VFunctionalGroup iFunctionalGroup) {
            mpIdrefBasicStructureView = new IdrefBasicStructureView(iFunctionalGroup);
        }

        public override void VisitBaseVariant(VBaseVariant iBaseVariant) {
            mpIdrefBasicStructureView = new IdrefBasicStructureView(iBaseVariant);
        }

        public override void VisitEcuVariant(VEcuVariant iEcuVariant) {
            mpIdrefBasicStructureView = new IdrefBasicStructureView(iEcuVariant);
        }

        public IdrefBasicStructureView CreateBasicStructureView(VDiagLayer iDiagLayer) {
            // Clearing first means a layer whose Accept reaches none of the overrides yields null
            // instead of the view from an earlier call.
            mpIdrefBasicStructureView = null;
            iDiagLayer.Accept(this);
            return mpIdrefBasicStructureView;
        }

        public void DestroyBasicStructureView(IdrefBasicStructureView iBasicStructureView) {
            iBasicStructureView = null;
        }
    } // END OF CLASS : OpBuildIdrefBasicStructureView

} // END OF NAMESPACE
