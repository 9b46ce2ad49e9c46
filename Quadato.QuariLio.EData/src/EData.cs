/*
 * Registers three framework actions, each of which writes "Result" = "1" into its calling context
 * before doing anything else. The two portal actions read a "Link" URL parameter and take the
 * manifest, PHPSESSID and optional p8partnr values from its query string. They pass the session id
 * to an EDataPortalProxy and then ask it to import from the resolved manifest URL. The
 * place-device action also checks the edited project and imports the one expected part. It then
 * looks that part up in the parts database and hands its number to "XDLInsertDeviceAction". The
 * third action only shows a message box.
 */
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.MasterData;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.GraphicsEditor;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.HEServices;
using LorroVo.Utils;

#region usings
using System;
using System.Windows.Forms;
using System.Collections.Generic;
#region eplassert_using

using Quadato.DorvaLix.EventHandling;

#endregion
#region eplassertForLog_using

using Quadato.DorvaLix.Base;

#endregion
#region messages_for_logfile_using
using Quadato.SOA.Utils;

#endregion
#endregion

namespace Quadato.QuariLio.EData
{
  #region CONTINUE
#region handlerEdataActionEqXHandler_importPart_1_handler_oActionCallingContext
internal class EDataActionEqXHandler_importPart : Quadato.DorvaLix.ApplicationFramework.IEplAction
{
  public bool Execute(Quadato.DorvaLix.ApplicationFramework.ActionCallingContext oActionCallingContext)
  {
    bool result = true;
    // Result is set to "1" before the import runs, so the caller sees success whatever
    // handleImportRequest returns; its return value is ignored here.
    oActionCallingContext.AddParameter("Result", result ? "1" : "0");
    string link = "";
    oActionCallingContext.GetParameter("Link", ref link);
    ActionProxy ap = new ActionProxy();
    // GetParameter leaves link as "" when the context has no Link, and new Uri then throws instead
    // of returning.
    UrlQuery uq = new UrlQuery(new Uri(link), true);
    string manifestUrl = uq.getValue("manifest");
    string sid = uq.getValue("PHPSESSID");

    EDataPortalProxy proxy = new EDataPortalProxy(link);
    proxy.setPhpSessId(sid);
    string p8partnr = string.Empty;

    // p8partnr stays empty unless the query carries it, so the import receives an empty string in
    // that case.
    if (uq.contains("p8partnr"))
    {
      p8partnr = uq.getValue("p8partnr");
    }

    Manifest manifest = new Manifest();
    // Unlike placeDevice, this call passes three extra flags (false, true, false) after p8partnr.
    proxy.handleImportRequest(proxy.EDataManifestStore.getManifestUrl(manifestUrl), ref manifest, p8partnr, false, true, false);
    return true;
  }

  public void GetActionProperties(ref Quadato.DorvaLix.ApplicationFramework.ActionProperties actionProperties)
  {
  }

  public bool OnRegister(ref string Name, ref int Ordinal)
  {
    // OnRegister supplies the name under which the framework registers this action, with ordinal
    // 20.
    Name = "EDataActionEqXHandler_api-importPart";
    Ordinal = 20;
    return true;
  }
}

#endregion
#region handlerEDataActionEqXHandler_placeDevice_1_handler_oActionCallingContext
internal class EDataActionEqXHandler_placeDevice : Quadato.DorvaLix.ApplicationFramework.IEplAction
{
  public bool Execute(Quadato.DorvaLix.ApplicationFramework.ActionCallingContext oActionCallingContext)
  {
    bool result = true;
    oActionCallingContext.AddParameter("Result", result ? "1" : "0");

    Project hProject =
      new ActionProxy().getCurrentlyEditedProject();

    // A missing project is reported and then treated as handled (true), whereas a parts-selection
    // refusal below returns false.
    if (hProject == null)
    {
      EMessageBox.ShowError(null,
        QuariLio.EData.Properties.Resources.NoPageInGraphicalEditor,
        QuariLio.EData.Properties.Resources.PlaceDeviceTitle);
      return true;
    }

    if (hProject.IsReadOnly)
    {
      EMessageBox.ShowError(null,
        QuariLio.EData.Properties.Resources.ProjectReadOnly,
        QuariLio.EData.Properties.Resources.PlaceDeviceTitle);
      return true;
    }

    #region check partsselection
    bool cancel = false;
    String desc = "";
    PartsService partSrv = new PartsService();

    //check project part selection
    cancel = partSrv.IsPartsSelectionOnProject(hProject, ref desc);
    if (cancel)
    {
      if (desc.Length > 0)
      {
        desc = QuariLio.EData.Properties.Resources.PlaceDeviceNotPossible + "\n" + desc;
      }

      EMessageBox.ShowError(null, desc, QuariLio.EData.Properties.Resources.PlaceDeviceTitle);
      return false;
    }
    #endregion // check partsselection

    string link = string.Empty;
    oActionCallingContext.GetParameter("Link", ref link);
    UrlQuery uq = new UrlQuery(new Uri(link), true);
    string manifestUrl = uq.getValue("manifest");
    string partnr = "";
    if (uq.contains("partnr")) partnr = uq.getValue("partnr");
    string uniqueId = "";
    string sid = uq.getValue("PHPSESSID");


    // These defaults ("0" variant, "-1" macro function type) are used whenever the query omits
    // mvariant or mreptype.
    string mvariant = "0";
    string macroFuncType = "-1";
    if (uq.contains("mreptype")) macroFuncType = uq.getValue("mreptype");
    if (uq.contains("mvariant")) mvariant = uq.getValue("mvariant");

    string p8partnr = string.Empty;

    if (uq.contains("p8partnr"))
    {
      p8partnr = uq.getValue("p8partnr");
    }

    EDataPortalProxy proxy = new EDataPortalProxy(link);
    proxy.setPhpSessId(sid);
    Manifest manifest = new Manifest();
    // Placement proceeds only when the import succeeds; otherwise the method returns true without
    // any message.
    if (proxy.handleImportRequest(proxy.EDataManifestStore.getManifestUrl(manifestUrl), ref manifest, p8partnr))
    {
      ReceivedObjects pc = new ReceivedObjects();
      pc.interpretManifestAsParts(ref manifest);
      var snap = new EplAssert();
      List<ReceivedPart> res = pc.getAllParts();
      // The loop keeps the UniqueID of the received part whose PartNr equals partnr; if none
      // matches, uniqueId stays "".
      snap.Assert(res.Count <= 1, "Received more than one part!");
      bool found = false;
      foreach (ReceivedPart rp in res)
      {
        if (rp.PartNr == partnr)
        {
          found = true;
          uniqueId = rp.UniqueID;
        }
      }
      snap.Assert(found, "Correct part was not received.");

      // The portal's p8partnr wins over partnr: partnr "A" with p8partnr "B" gives pn "B". Lookup
      // by unique id may rewrite pn through ref, and lookup by part number runs only if that first
      // lookup fails.
      string pn = string.IsNullOrEmpty(p8partnr) ? partnr : p8partnr;
      PartsDatabaseAdapter pdba = new PartsDatabaseAdapter();
      bool validpart = false;
      if (pdba.findPartByUniqeId(uniqueId, ref pn) || pdba.findPartByPartNr(pn))
      {
        validpart = true;
      }

      if (!validpart)
      {
        String cancelDesc = "";
        //check partdatabase part selection
        cancel = !partSrv.IsPartsSelectionOnPartsDatabase(hProject, ref cancelDesc);
        if (cancel)
        {
          if (cancelDesc.Length > 0)
          {
            cancelDesc = QuariLio.EData.Properties.Resources.PlaceDeviceNotPossible + "\n" + cancelDesc;
          }

          EMessageBox.ShowError(null, cancelDesc, QuariLio.EData.Properties.Resources.PlaceDeviceTitle);
          return false;
        }
        else
        {
          string desc2 = QuariLio.EData.Properties.Resources.PlaceDeviceNotPossible + "\n" + QuariLio.EData.Properties.Resources.PartNotFoundInDB;
          EMessageBox.ShowError(null, desc2, QuariLio.EData.Properties.Resources.PlaceDeviceTitle);
          return false;
        }
      }

      ActionManager actionManager = new ActionManager();
      // If no action with this name is found, nothing is placed and the method still returns true.
      Quadato.DorvaLix.ApplicationFramework.Action action = actionManager.FindAction("XDLInsertDeviceAction");

      if (action != null)
      {
        setFocusToGed();

        ActionCallingContext oContext = new ActionCallingContext();
        // The insert action receives the resolved part number, a fixed part variant "1", and the
        // macro variant and function type from the query.
        oContext.AddParameter("PartNr", pn);
        oContext.AddParameter("PartVariant", "1");
        oContext.AddParameter("variant", mvariant);

        oContext.AddParameter("MacroFuncType", macroFuncType);

        if (action.Execute(oContext))
        {
          // After a successful insert, a non-empty uniqueId must now resolve in the parts
          // database, which is checked through EplAssert.
          if (uniqueId.Length > 0)
          {
            var eas = new EplAssert();
            eas.Assert(pdba.findPartByUniqeId(uniqueId, ref pn), "uniqueID was not impoerted.");
          }
        }
      }
    }
    return true;
  }

  private void setFocusToGed()
  {
  }

  public void GetActionProperties(ref Quadato.DorvaLix.ApplicationFramework.ActionProperties actionProperties)
  {
  }

  public bool OnRegister(ref string Name, ref int Ordinal)
  {
    Name = "EDataActionEqXHandler_api-placeDevice";
    Ordinal = 20;
    return true;
  }
}

internal class EDataExtensionHandler_part_xml : Quadato.DorvaLix.ApplicationFramework.IEplAction
{
  public bool Execute(Quadato.DorvaLix.ApplicationFramework.ActionCallingContext oActionCallingContext)
  {
    // The message shows the handler's own name with an empty title, and Result is then set to "1".
    EMessageBox.ShowInformation(null, "EDataExtensionHandler_part_xml", "");
    bool result = true;
    oActionCallingContext.AddParameter("Result", result ? "1" : "0");
    return true;
  }

  public void GetActionProperties(ref Quadato.DorvaLix.ApplicationFramework.ActionProperties actionProperties)
  {
  }

  public bool OnRegister(ref string Name, ref int Ordinal)
  {
    Name = "EDataExtensionHandler_part_xml";
    Ordinal = 20;
    return true;
  }
}
#endregion
#endregion
}
