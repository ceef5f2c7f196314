/*
 * Collects the environment data descriptions that one diagnostic layer can see into a dictionary
 * keyed by ID. Each constructor first visits the DOPs in the layer's own data dictionary. It then
 * builds a temporary view of each parent layer reached through parent refs and copies that view's
 * entries. Finally, if asked, it adds the DOPs of linked ECU shared data. Add never replaces an
 * existing ID, so the order of these steps decides which element wins a collision: own entries
 * first, then parents, then imports.
 */
using System;
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXStudio.ODXLinkTargetViews
{
  [Serializable]
  public class IdrefEnvDataDescView : VDopBaseVisitor
  {
    #region Constructors / Destructors

    /// <summary>
    /// The single-argument constructors pass true, so the layer's ECU shared data links are also
    /// read, after all inherited entries.
    /// </summary>
    public IdrefEnvDataDescView(VEcuSharedData iEcuSharedData) : this (iEcuSharedData, true)
    {
    }

    public IdrefEnvDataDescView(VProtocol iProtocol) : this (iProtocol, true)
    {
    }

    public IdrefEnvDataDescView(VFunctionalGroup iFunctionalGroup) : this (iFunctionalGroup, true)
    {
    }

    public IdrefEnvDataDescView(VBaseVariant iBaseVariant) : this (iBaseVariant, true)
    {
    }

    public IdrefEnvDataDescView(VEcuVariant iEcuVariant) : this (iEcuVariant, true)
    {
    }

    /// <summary>
    /// There is no parent walk for ECU shared data, and ImportFromOwn does nothing for this layer
    /// type. The flag therefore changes nothing, and the view holds only the layer's own entries.
    /// </summary>
    public IdrefEnvDataDescView(VEcuSharedData iEcuSharedData, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvDataDesc>();
      InheritFromOwn(iEcuSharedData);
      if (iAddImportObjects)
      {
        ImportFromOwn(iEcuSharedData);
      }
    }

    /// <summary>
    /// Order is the protocol's own entries, then each referenced ECU shared data view, then
    /// imports. Parent refs of any other kind are skipped.
    /// </summary>
    public IdrefEnvDataDescView(VProtocol iProtocol, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvDataDesc>();
      InheritFromOwn(iProtocol);
      if (iProtocol.HasParentRefCollection())
      {
        foreach (VParentRef parentRef in iProtocol.ParentRefCollection())
        {
          VEcuSharedDataRef ecuSharedDataRef = (parentRef as VEcuSharedDataRef);
          if ((ecuSharedDataRef != null) && (ecuSharedDataRef.HasEcuSharedData()))
          {
            InheritFromEcuSharedData(ecuSharedDataRef.GetEcuSharedData());
          }
        }
      }
      if (iAddImportObjects)
      {
        ImportFromOwn(iProtocol);
      }
    }

    /// <summary>
    /// Two passes over the same parent refs put every protocol ahead of every ECU shared data
    /// parent, whatever their order in the list. With refs [shared data S, protocol P] that both
    /// define ID "A", P is copied first, so P's "A" is kept and S's is dropped.
    /// </summary>
    public IdrefEnvDataDescView(VFunctionalGroup iFunctionalGroup, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvDataDesc>();
      InheritFromOwn(iFunctionalGroup);
      if (iFunctionalGroup.HasParentRefCollection())
      {
        foreach (VParentRef parentRef in iFunctionalGroup.ParentRefCollection())
        {
          VProtocolRef protocolRef = (parentRef as VProtocolRef);
          if ((protocolRef != null) && (protocolRef.HasProtocol()))
          {
            InheritFromProtocol(protocolRef.GetProtocol());
          }
        }
        foreach (VParentRef parentRef in iFunctionalGroup.ParentRefCollection())
        {
          VEcuSharedDataRef ecuSharedDataRef = (parentRef as VEcuSharedDataRef);
          if ((ecuSharedDataRef != null) && (ecuSharedDataRef.HasEcuSharedData()))
          {
            InheritFromEcuSharedData(ecuSharedDataRef.GetEcuSharedData());
          }
        }
      }
      if (iAddImportObjects)
      {
        ImportFromOwn(iFunctionalGroup);
      }
    }

    /// <summary>
    /// The first pass takes protocols and functional groups in list order, so between those two
    /// kinds the earlier ref wins a duplicate ID. ECU shared data still comes after both.
    /// </summary>
    public IdrefEnvDataDescView(VBaseVariant iBaseVariant, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvDataDesc>();
      InheritFromOwn(iBaseVariant);
      if (iBaseVariant.HasParentRefCollection())
      {
        VParentRefCollection parentRefCollection = iBaseVariant.ParentRefCollection();
        foreach (VParentRef parentRef in parentRefCollection)
        {
          VProtocolRef protocolRef = (parentRef as VProtocolRef);
          if ((protocolRef != null) && (protocolRef.HasProtocol()))
          {
            InheritFromProtocol(protocolRef.GetProtocol());
          }
          VFunctionalGroupRef functionalGroupRef = (parentRef as VFunctionalGroupRef);
          if ((functionalGroupRef != null) && (functionalGroupRef.HasFunctionalGroup()))
          {
            InheritFromFunctionalGroup(functionalGroupRef.GetFunctionalGroup());
          }
        }
        foreach (VParentRef parentRef in parentRefCollection)
        {
          VEcuSharedDataRef ecuSharedDataRef = (parentRef as VEcuSharedDataRef);
          if ((ecuSharedDataRef != null) && (ecuSharedDataRef.HasEcuSharedData()))
          {
            InheritFromEcuSharedData(ecuSharedDataRef.GetEcuSharedData());
          }
        }
      }
      if (iAddImportObjects)
      {
        ImportFromOwn(iBaseVariant);
      }
    }

    /// <summary>
    /// Only base variant refs and ECU shared data refs are followed. The copied base variant view
    /// already holds that variant's protocol, functional group and shared data parents, so all of
    /// them rank above the sibling ECU variants.
    /// </summary>
    public IdrefEnvDataDescView(VEcuVariant iEcuVariant, bool iAddImportObjects)
    {
      mCollection = new Dictionary<string, VEnvDataDesc>();
      InheritFromOwn(iEcuVariant);
      if (iEcuVariant.HasParentRefCollection())
      {
        VParentRefCollection parentRefCollection = iEcuVariant.ParentRefCollection();
        foreach (VParentRef parentRef in parentRefCollection)
        {
          VBaseVariantRef baseVariantRef = (parentRef as VBaseVariantRef);
          if ((baseVariantRef != null) && (baseVariantRef.HasBaseVariant()))
          {
            // The base variant is added before sibling ECU variants. On a duplicate ID, the base
            // variant's entry therefore hides an entry from a sibling.
            VBaseVariant baseVariant = baseVariantRef.GetBaseVariant();
            InheritFromBaseVariant(baseVariant);
            InheritFromOtherEcuVariants(baseVariant, iEcuVariant);
          }
        }
        foreach (VParentRef parentRef in parentRefCollection)
        {
          VEcuSharedDataRef ecuSharedDataRef = (parentRef as VEcuSharedDataRef);
          if ((ecuSharedDataRef != null) && (ecuSharedDataRef.HasEcuSharedData()))
          {
            InheritFromEcuSharedData(ecuSharedDataRef.GetEcuSharedData());
          }
        }
      }
      if (iAddImportObjects)
      {
        ImportFromOwn(iEcuVariant);
      }
    }
    #endregion

    #region Import stuff

    /// <summary>
    /// Adds only the own dictionary entries of linked shared data layers, not their parents. It
    /// runs last, so an import never displaces an ID that is already present. It does nothing when
    /// the layer itself is ECU shared data.
    /// </summary>
    private void ImportFromOwn(VDiagLayer iDiagLayer)
    {
      if (!(iDiagLayer is VEcuSharedData))
      {
        if (iDiagLayer.HasEcuSharedDataLinkCollection())
        {
          foreach (VEcuSharedDataLink ecuSharedDataLink in iDiagLayer.EcuSharedDataLinkCollection())
          {
            if (ecuSharedDataLink.HasEcuSharedData())
            {
              VEcuSharedData ecuSharedData = ecuSharedDataLink.GetEcuSharedData();
              InheritFromOwn(ecuSharedData);
            }
          }
        }
      }
    }

    /// <summary>
    /// Each DOP dispatches back to one of the Visit overrides below, and only VisitEnvDataDesc
    /// stores anything. A layer without a data dictionary spec adds nothing.
    /// </summary>
    private void InheritFromOwn(VDiagLayer iDiagLayer)
    {
      if (iDiagLayer.HasDiagDataDictionarySpec())
      {
        VDiagDataDictionarySpec diagDataDictionarySpec = iDiagLayer.GetDiagDataDictionarySpec();
        VDopBaseCollection dopBases = diagDataDictionarySpec.DopBaseCollection();
        foreach (VDopBase dopBase in dopBases)
        {
          dopBase.Accept(this);
        }
      }
    }

    /// <summary>
    /// These helpers build a full view of the parent with imports off. That view includes the
    /// parent's own entries and its inherited parents, but not its ECU shared data links. Add then
    /// keeps any ID already held here.
    /// </summary>
    private void InheritFromProtocol(VProtocol iProtocol)
    {
      IdrefEnvDataDescView dopView = new IdrefEnvDataDescView(iProtocol, false);
      InheritDops(dopView);
    }

    private void InheritFromEcuSharedData(VEcuSharedData iEcuSharedData)
    {
      IdrefEnvDataDescView dopView = new IdrefEnvDataDescView(iEcuSharedData, false);
      InheritDops(dopView);
    }

    private void InheritFromFunctionalGroup(VFunctionalGroup iFunctionalGroup)
    {
      IdrefEnvDataDescView dopView = new IdrefEnvDataDescView(iFunctionalGroup, false);
      InheritDops(dopView);
    }

    private void InheritFromBaseVariant(VBaseVariant iBaseVariant)
    {
      IdrefEnvDataDescView dopView = new IdrefEnvDataDescView(iBaseVariant, false);
      InheritDops(dopView);
    }

    /// <summary>
    /// Walks every layer in every container of the root element. It takes only the own entries of
    /// ECU variants that ViewHelper maps to this base variant, compared with ==, and skips the
    /// variant being built. The siblings' parents and imports are not followed.
    /// </summary>
    private void InheritFromOtherEcuVariants(VBaseVariant iBaseVariant, VEcuVariant iExceptEcuVariant)
    {
      foreach (VDiagLayerContainer diagLayerContainer in iBaseVariant.GetRootElement().DiagLayerContainerCollection())
      {
        foreach (VDiagLayer diagLayer in diagLayerContainer.DiagLayerCollection())
        {
          VEcuVariant ecuVariant = (diagLayer as VEcuVariant);
          if ((ecuVariant != null) && (ecuVariant != iExceptEcuVariant))
          {
            if (ViewHelper.GetBaseVariantForEcuVariant(ecuVariant) == iBaseVariant)
            {
              InheritFromOwn(ecuVariant);
            }
          }
        }
      }
    }

    private void InheritDops(IdrefEnvDataDescView iEnvDataDescView)
    {
      foreach (KeyValuePair<String, VEnvDataDesc> keyValue in iEnvDataDescView)
      {
        Add(keyValue.Value);
      }
    }
    #endregion

    #region Add method

    /// <summary>
    /// The first element added for an ID wins, and an element with a null ID is never stored.
    /// Adding "A" from the own layer and then "A" from a protocol leaves the own layer's element.
    /// </summary>
    public void Add(VEnvDataDesc iElementToAdd)
    {
      String id = iElementToAdd.GetId();
      if ((id != null) && (!mCollection.ContainsKey(id)))
      {
        mCollection.Add(id, iElementToAdd);
      }
    }
    #endregion

    #region Remove methods

    /// <summary>
    /// Removes by ID only, so whatever element holds that ID goes, even if it is a different
    /// instance. A null or unknown ID does nothing.
    /// </summary>
    public void Remove(VEnvDataDesc iElementToRemove)
    {
      String id = iElementToRemove.GetId();
      if (id != null)
      {
        mCollection.Remove(id);
      }
    }
    #endregion

    #region Count methods

    public int Count()
    {
      return mCollection.Count;
    }
    #endregion

    #region Clear methods

    public void Clear()
    {
      mCollection.Clear();
    }
    #endregion

    #region Find methods

    /// <summary>
    /// Returns null both for a null ID and for an ID that is not in the view.
    /// </summary>
    public VEnvDataDesc Find(String iId)
    {
      if (iId != null)
      {
        if (mCollection.ContainsKey(iId))
        {
          return mCollection[iId];
        }
      }
      return null;
    }
    #endregion

    #region GetEnumerator methods

    /// <summary>
    /// Lets foreach over this type walk the dictionary.
    /// </summary>
    public IEnumerator<KeyValuePair<String, VEnvDataDesc>> GetEnumerator()
    {
      return mCollection.GetEnumerator();
    }
    #endregion

    #region IDopBaseVisitor methods

    /// <summary>
    /// This is the only override that stores anything; the DOP kinds handled below are ignored.
    /// </summary>
    public override void VisitEnvDataDesc(VEnvDataDesc visited)
    {
      Add(visited);
    }

    public override void VisitStructure(VStructure visited)
    {
    }

    public override void VisitEnvData(VEnvData visited)
    {
    }

    public override void VisitStaticField(VStaticField visited)
    {
    }

    public override void VisitDynamicLengthField(VDynamicLengthField visited)
    {
    }

    public override void VisitDynamicEndmarkerField(VDynamicEndmarkerField visited)
    {
    }

    public override void VisitEndOfPduField(VEndOfPduField visited)
    {
    }

    public override void VisitMux(VMux visited)
    {
    }

    public override void VisitDataObjectProp(VDataObjectProp visited)
    {
    }

    public override void VisitDtcDop(VDtcDop visited)
    {
    }
    #endregion

    #region Members
    /// <summary>
    /// Maps element ID to element. Keys are never null, and Add never overwrites an entry; entries
    /// leave only through Remove or Clear.
    /// </summary>
    private readonly Dictionary<String, VEnvDataDesc> mCollection;
    #endregion
  }
}
