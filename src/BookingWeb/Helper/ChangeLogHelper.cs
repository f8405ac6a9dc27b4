/*
 * Turns two saved edit snapshots into a field-by-field change list for an edit history view. The
 * one static method reads the snapshot kind from the first record only. It deserializes both JSON
 * payloads into the matching edit view model with Newtonsoft.Json, then walks a fixed sequence of
 * properties and adds one ChangeLog for each property whose two values differ. Each entry holds
 * the property name, a label from the LangAll resources, and the before and after values. Nothing
 * is kept between calls: the list is rebuilt on every call, and its order is exactly the order of
 * the checks below.
 */
using BookingWeb.DB.Model;
using BookingWeb.Models;
using Newtonsoft.Json;
using Resources;
using System.Collections.Generic;

namespace BookingWeb.Helper
{
    /// <summary>
    /// Stateless helper with no fields. Each call depends only on its two arguments and on the
    /// LangAll resource lookups made while it runs.
    /// </summary>
    public static class ChangeLogHelper
    {
        /// <summary>
        /// SrcValue is always taken from src and DestValue from dest, so swapping the arguments
        /// swaps the before and after columns of every entry. A null src throws a
        /// NullReferenceException at the first Module read. A null dest only throws once a matching
        /// branch reads dest.JsonValue, so a null dest with an unmatched module still returns an
        /// empty list.
        /// </summary>
        public static List<ChangeLog> Compare(OP_LOG src, OP_LOG dest)
        {
            // The list is never null. It stays empty when the module matches neither branch or
            // when every compared property is equal, and callers cannot tell those two cases apart
            // from the result alone.
            var result = new List<ChangeLog>();
            // The module is matched by comparing the stored string with the enum member's name, so
            // OpLogModule.Order.ToString() gives "Order". String == is an exact ordinal
            // comparison, so "order" or "Order " falls through both branches. dest.Module is never
            // read: both payloads are parsed as whatever kind src declares.
            if (src.Module == OpLogModule.Order.ToString())
            {
                // With Newtonsoft's default settings, JSON members missing from the payload leave
                // the model's default values, unknown members are ignored, and property names
                // match case-insensitively. A null JsonValue makes DeserializeObject throw
                // ArgumentNullException. A payload that is the JSON literal null yields a null
                // model, and the first property access below then throws.
                var orderEditSrc = JsonConvert.DeserializeObject<OrderEditViewModel>(src.JsonValue);
                // Parsed as an order model purely because src is an order snapshot. If dest
                // actually holds another kind of payload, its shared property names still bind,
                // and properties it lacks keep their defaults.
                var orderEditDest = JsonConvert.DeserializeObject<OrderEditViewModel>(dest.JsonValue);

                // Every check uses the property type's own != operator. For string properties that
                // is a value comparison in which null and empty count as different, so a field
                // cleared from null to "" yields an entry. This check runs first, so a status
                // change is always the first entry in an order's list.
                if (orderEditSrc.BSSTATUS != orderEditDest.BSSTATUS)
                {
                    // The Field text is a hand-typed string, and the compiler never checks it
                    // against the property name. The Title is read from LangAll at call time, so
                    // it follows the culture active on the calling thread. For example, if MBLNO
                    // changes from A1 to A2, the list gains Field "MBLNO", the localized MBLNO
                    // label, SrcValue A1 and DestValue A2.
                    result.Add(new ChangeLog { Field = "BSSTATUS", Title = LangAll.LabelBSSTATUS, SrcValue = orderEditSrc.BSSTATUS, DestValue = orderEditDest.BSSTATUS });
                }
                if (orderEditSrc.MBLNO != orderEditDest.MBLNO)
                {
                    result.Add(new ChangeLog { Field = "MBLNO", Title = LangAll.LabelMBLNO, SrcValue = orderEditSrc.MBLNO, DestValue = orderEditDest.MBLNO });
                }
                if (orderEditSrc.CONTRACTNO != orderEditDest.CONTRACTNO)
                {
                    result.Add(new ChangeLog { Field = "CONTRACTNO", Title = LangAll.LabelCONTRACTNO, SrcValue = orderEditSrc.CONTRACTNO, DestValue = orderEditDest.CONTRACTNO });
                }
                if (orderEditSrc.SHIPPER != orderEditDest.SHIPPER)
                {
                    result.Add(new ChangeLog { Field = "SHIPPER", Title = LangAll.LabelSHIPPER, SrcValue = orderEditSrc.SHIPPER, DestValue = orderEditDest.SHIPPER });
                }
                if (orderEditSrc.CONSIGNEE != orderEditDest.CONSIGNEE)
                {
                    result.Add(new ChangeLog { Field = "CONSIGNEE", Title = LangAll.LabelCONSIGNEE, SrcValue = orderEditSrc.CONSIGNEE, DestValue = orderEditDest.CONSIGNEE });
                }
                if (orderEditSrc.NOTIFYPARTY != orderEditDest.NOTIFYPARTY)
                {
                    result.Add(new ChangeLog { Field = "NOTIFYPARTY", Title = LangAll.LabelNOTIFYPARTY, SrcValue = orderEditSrc.NOTIFYPARTY, DestValue = orderEditDest.NOTIFYPARTY });
                }
                if (orderEditSrc.YARD != orderEditDest.YARD)
                {
                    result.Add(new ChangeLog { Field = "YARD", Title = LangAll.LabelYARD, SrcValue = orderEditSrc.YARD, DestValue = orderEditDest.YARD });
                }
                // Each identifier and its display name are compared separately, so choosing a
                // different vessel that changes both VESSELID and VESSEL produces two entries.
                // Changing only the displayed name produces one.
                if (orderEditSrc.VESSELID != orderEditDest.VESSELID)
                {
                    result.Add(new ChangeLog { Field = "VESSELID", Title = LangAll.LabelVESSELID, SrcValue = orderEditSrc.VESSELID, DestValue = orderEditDest.VESSELID });
                }
                if (orderEditSrc.VESSEL != orderEditDest.VESSEL)
                {
                    result.Add(new ChangeLog { Field = "VESSEL", Title = LangAll.LabelVESSEL, SrcValue = orderEditSrc.VESSEL, DestValue = orderEditDest.VESSEL });
                }
                if (orderEditSrc.VOYNO != orderEditDest.VOYNO)
                {
                    result.Add(new ChangeLog { Field = "VOYNO", Title = LangAll.LabelVOYNO, SrcValue = orderEditSrc.VOYNO, DestValue = orderEditDest.VOYNO });
                }
                // No value anywhere in this method is trimmed, case-folded, rounded or otherwise
                // normalized before comparison. Any difference in the stored representation
                // therefore counts as a change, even when the two values would look alike to a
                // user.
                if (orderEditSrc.ETD != orderEditDest.ETD)
                {
                    result.Add(new ChangeLog { Field = "ETD", Title = LangAll.LabelETD, SrcValue = orderEditSrc.ETD, DestValue = orderEditDest.ETD });
                }
                // The receipt, loading, discharge, delivery and destination places follow the same
                // ID-then-name pattern as the vessel. A changed location yields up to two adjacent
                // entries, with the ID first and the name second.
                if (orderEditSrc.PLACERECEIPTID != orderEditDest.PLACERECEIPTID)
                {
                    result.Add(new ChangeLog { Field = "PLACERECEIPTID", Title = LangAll.LabelPLACERECEIPTID, SrcValue = orderEditSrc.PLACERECEIPTID, DestValue = orderEditDest.PLACERECEIPTID });
                }
                if (orderEditSrc.PLACERECEIPT != orderEditDest.PLACERECEIPT)
                {
                    result.Add(new ChangeLog { Field = "PLACERECEIPT", Title = LangAll.LabelPLACERECEIPT, SrcValue = orderEditSrc.PLACERECEIPT, DestValue = orderEditDest.PLACERECEIPT });
                }
                if (orderEditSrc.PORTLOADID != orderEditDest.PORTLOADID)
                {
                    result.Add(new ChangeLog { Field = "PORTLOADID", Title = LangAll.LabelPORTLOADID, SrcValue = orderEditSrc.PORTLOADID, DestValue = orderEditDest.PORTLOADID });
                }
                if (orderEditSrc.PORTLOAD != orderEditDest.PORTLOAD)
                {
                    result.Add(new ChangeLog { Field = "PORTLOAD", Title = LangAll.LabelPORTLOAD, SrcValue = orderEditSrc.PORTLOAD, DestValue = orderEditDest.PORTLOAD });
                }
                if (orderEditSrc.PORTDISCHARGEID != orderEditDest.PORTDISCHARGEID)
                {
                    result.Add(new ChangeLog { Field = "PORTDISCHARGEID", Title = LangAll.LabelPORTDISCHARGEID, SrcValue = orderEditSrc.PORTDISCHARGEID, DestValue = orderEditDest.PORTDISCHARGEID });
                }
                if (orderEditSrc.PORTDISCHARGE != orderEditDest.PORTDISCHARGE)
                {
                    result.Add(new ChangeLog { Field = "PORTDISCHARGE", Title = LangAll.LabelPORTDISCHARGE, SrcValue = orderEditSrc.PORTDISCHARGE, DestValue = orderEditDest.PORTDISCHARGE });
                }
                if (orderEditSrc.PLACEDELIVERYID != orderEditDest.PLACEDELIVERYID)
                {
                    result.Add(new ChangeLog { Field = "PLACEDELIVERYID", Title = LangAll.LabelPLACEDELIVERYID, SrcValue = orderEditSrc.PLACEDELIVERYID, DestValue = orderEditDest.PLACEDELIVERYID });
                }
                if (orderEditSrc.PLACEDELIVERY != orderEditDest.PLACEDELIVERY)
                {
                    result.Add(new ChangeLog { Field = "PLACEDELIVERY", Title = LangAll.LabelPLACEDELIVERY, SrcValue = orderEditSrc.PLACEDELIVERY, DestValue = orderEditDest.PLACEDELIVERY });
                }
                if (orderEditSrc.DESTINATIONID != orderEditDest.DESTINATIONID)
                {
                    result.Add(new ChangeLog { Field = "DESTINATIONID", Title = LangAll.LabelDESTINATIONID, SrcValue = orderEditSrc.DESTINATIONID, DestValue = orderEditDest.DESTINATIONID });
                }
                if (orderEditSrc.DESTINATION != orderEditDest.DESTINATION)
                {
                    result.Add(new ChangeLog { Field = "DESTINATION", Title = LangAll.LabelDESTINATION, SrcValue = orderEditSrc.DESTINATION, DestValue = orderEditDest.DESTINATION });
                }
                // The names NOBILL and COPYNOBILLL are used exactly as spelled on the model and in
                // LangAll, including the triple L. The property and label references break the
                // build if renamed, but the Field string here would silently go stale.
                if (orderEditSrc.NOBILL != orderEditDest.NOBILL)
                {
                    result.Add(new ChangeLog { Field = "NOBILL", Title = LangAll.LabelNOBILL, SrcValue = orderEditSrc.NOBILL, DestValue = orderEditDest.NOBILL });
                }
                if (orderEditSrc.COPYNOBILLL != orderEditDest.COPYNOBILLL)
                {
                    result.Add(new ChangeLog { Field = "COPYNOBILLL", Title = LangAll.LabelCOPYNOBILLL, SrcValue = orderEditSrc.COPYNOBILLL, DestValue = orderEditDest.COPYNOBILLL });
                }
                if (orderEditSrc.ISSUETYPE != orderEditDest.ISSUETYPE)
                {
                    result.Add(new ChangeLog { Field = "ISSUETYPE", Title = LangAll.LabelISSUETYPE, SrcValue = orderEditSrc.ISSUETYPE, DestValue = orderEditDest.ISSUETYPE });
                }
                if (orderEditSrc.ISSUEPLACEID != orderEditDest.ISSUEPLACEID)
                {
                    result.Add(new ChangeLog { Field = "ISSUEPLACEID", Title = LangAll.LabelISSUEPLACEID, SrcValue = orderEditSrc.ISSUEPLACEID, DestValue = orderEditDest.ISSUEPLACEID });
                }
                if (orderEditSrc.ISSUEPLACE != orderEditDest.ISSUEPLACE)
                {
                    result.Add(new ChangeLog { Field = "ISSUEPLACE", Title = LangAll.LabelISSUEPLACE, SrcValue = orderEditSrc.ISSUEPLACE, DestValue = orderEditDest.ISSUEPLACE });
                }
                // The freight, payment-place and service fields are compared as whole values, like
                // the rest. A field only appears in the result if it differs; unchanged fields are
                // never listed with equal old and new values.
                if (orderEditSrc.BLFRT != orderEditDest.BLFRT)
                {
                    result.Add(new ChangeLog { Field = "BLFRT", Title = LangAll.LabelBLFRT, SrcValue = orderEditSrc.BLFRT, DestValue = orderEditDest.BLFRT });
                }
                if (orderEditSrc.PREPARDAT != orderEditDest.PREPARDAT)
                {
                    result.Add(new ChangeLog { Field = "PREPARDAT", Title = LangAll.LabelPREPARDAT, SrcValue = orderEditSrc.PREPARDAT, DestValue = orderEditDest.PREPARDAT });
                }
                if (orderEditSrc.PAYABLEAT != orderEditDest.PAYABLEAT)
                {
                    result.Add(new ChangeLog { Field = "PAYABLEAT", Title = LangAll.LabelPAYABLEAT, SrcValue = orderEditSrc.PAYABLEAT, DestValue = orderEditDest.PAYABLEAT });
                }
                if (orderEditSrc.SERVICE != orderEditDest.SERVICE)
                {
                    result.Add(new ChangeLog { Field = "SERVICE", Title = LangAll.LabelSERVICE, SrcValue = orderEditSrc.SERVICE, DestValue = orderEditDest.SERVICE });
                }
                if (orderEditSrc.MARKS != orderEditDest.MARKS)
                {
                    result.Add(new ChangeLog { Field = "MARKS", Title = LangAll.LabelMARKS, SrcValue = orderEditSrc.MARKS, DestValue = orderEditDest.MARKS });
                }
                if (orderEditSrc.HSCODE != orderEditDest.HSCODE)
                {
                    result.Add(new ChangeLog { Field = "HSCODE", Title = LangAll.LabelHSCODE, SrcValue = orderEditSrc.HSCODE, DestValue = orderEditDest.HSCODE });
                }
                if (orderEditSrc.DESCRIPTION != orderEditDest.DESCRIPTION)
                {
                    result.Add(new ChangeLog { Field = "DESCRIPTION", Title = LangAll.LabelDESCRIPTION, SrcValue = orderEditSrc.DESCRIPTION, DestValue = orderEditDest.DESCRIPTION });
                }
                // The cargo quantity fields are checked one by one, with no derived totals. For
                // example, if PKGS goes from 10 to 12 while KGS and CBM stay the same, only a PKGS
                // entry is added, even if the weight would logically have changed.
                if (orderEditSrc.PKGS != orderEditDest.PKGS)
                {
                    result.Add(new ChangeLog { Field = "PKGS", Title = LangAll.LabelPKGS, SrcValue = orderEditSrc.PKGS, DestValue = orderEditDest.PKGS });
                }
                if (orderEditSrc.KINDPKGS != orderEditDest.KINDPKGS)
                {
                    result.Add(new ChangeLog { Field = "KINDPKGS", Title = LangAll.LabelKINDPKGS, SrcValue = orderEditSrc.KINDPKGS, DestValue = orderEditDest.KINDPKGS });
                }
                if (orderEditSrc.KGS != orderEditDest.KGS)
                {
                    result.Add(new ChangeLog { Field = "KGS", Title = LangAll.LabelKGS, SrcValue = orderEditSrc.KGS, DestValue = orderEditDest.KGS });
                }
                if (orderEditSrc.CBM != orderEditDest.CBM)
                {
                    result.Add(new ChangeLog { Field = "CBM", Title = LangAll.LabelCBM, SrcValue = orderEditSrc.CBM, DestValue = orderEditDest.CBM });
                }
                // CNTRTOTAL is compared as a stored value in its own right. It is not recomputed
                // from container details, so only an edit to the saved value itself shows up here.
                if (orderEditSrc.CNTRTOTAL != orderEditDest.CNTRTOTAL)
                {
                    result.Add(new ChangeLog { Field = "CNTRTOTAL", Title = LangAll.LabelCNTRTOTAL, SrcValue = orderEditSrc.CNTRTOTAL, DestValue = orderEditDest.CNTRTOTAL });
                }
                if (orderEditSrc.CARRIER != orderEditDest.CARRIER)
                {
                    result.Add(new ChangeLog { Field = "CARRIER", Title = LangAll.LabelCARRIER, SrcValue = orderEditSrc.CARRIER, DestValue = orderEditDest.CARRIER });
                }
                if (orderEditSrc.CARGOID != orderEditDest.CARGOID)
                {
                    result.Add(new ChangeLog { Field = "CARGOID", Title = LangAll.LabelCARGOID, SrcValue = orderEditSrc.CARGOID, DestValue = orderEditDest.CARGOID });
                }
                // The DCLASS, DUNNO, DPAGE and DLABEL fields are each compared independently.
                // Editing one of them does not pull the others into the result unless their stored
                // values differ too.
                if (orderEditSrc.DCLASS != orderEditDest.DCLASS)
                {
                    result.Add(new ChangeLog { Field = "DCLASS", Title = LangAll.LabelDCLASS, SrcValue = orderEditSrc.DCLASS, DestValue = orderEditDest.DCLASS });
                }
                if (orderEditSrc.DUNNO != orderEditDest.DUNNO)
                {
                    result.Add(new ChangeLog { Field = "DUNNO", Title = LangAll.LabelDUNNO, SrcValue = orderEditSrc.DUNNO, DestValue = orderEditDest.DUNNO });
                }
                if (orderEditSrc.DPAGE != orderEditDest.DPAGE)
                {
                    result.Add(new ChangeLog { Field = "DPAGE", Title = LangAll.LabelDPAGE, SrcValue = orderEditSrc.DPAGE, DestValue = orderEditDest.DPAGE });
                }
                if (orderEditSrc.DLABEL != orderEditDest.DLABEL)
                {
                    result.Add(new ChangeLog { Field = "DLABEL", Title = LangAll.LabelDLABEL, SrcValue = orderEditSrc.DLABEL, DestValue = orderEditDest.DLABEL });
                }
                // LINKMAN is compared like any other field, and both old and new values are copied
                // into the entry as they stand in the snapshots.
                if (orderEditSrc.LINKMAN != orderEditDest.LINKMAN)
                {
                    result.Add(new ChangeLog { Field = "LINKMAN", Title = LangAll.LabelLINKMAN, SrcValue = orderEditSrc.LINKMAN, DestValue = orderEditDest.LINKMAN });
                }
                // The temperature, ventilation and humidity fields are compared independently. A
                // change to any one of them yields its own entry in the order written here.
                if (orderEditSrc.TEMPID != orderEditDest.TEMPID)
                {
                    result.Add(new ChangeLog { Field = "TEMPID", Title = LangAll.LabelTEMPID, SrcValue = orderEditSrc.TEMPID, DestValue = orderEditDest.TEMPID });
                }
                if (orderEditSrc.TEMPSET != orderEditDest.TEMPSET)
                {
                    result.Add(new ChangeLog { Field = "TEMPSET", Title = LangAll.LabelTEMPSET, SrcValue = orderEditSrc.TEMPSET, DestValue = orderEditDest.TEMPSET });
                }
                if (orderEditSrc.REEFERF != orderEditDest.REEFERF)
                {
                    result.Add(new ChangeLog { Field = "REEFERF", Title = LangAll.LabelREEFERF, SrcValue = orderEditSrc.REEFERF, DestValue = orderEditDest.REEFERF });
                }
                if (orderEditSrc.HUMIDITY != orderEditDest.HUMIDITY)
                {
                    result.Add(new ChangeLog { Field = "HUMIDITY", Title = LangAll.LabelHUMIDITY, SrcValue = orderEditSrc.HUMIDITY, DestValue = orderEditDest.HUMIDITY });
                }
                // ISCONTAINERSOC is compared with the same != as the rest, so whatever equality
                // its property type defines decides whether an entry appears.
                if (orderEditSrc.ISCONTAINERSOC != orderEditDest.ISCONTAINERSOC)
                {
                    result.Add(new ChangeLog { Field = "ISCONTAINERSOC", Title = LangAll.LabelISCONTAINERSOC, SrcValue = orderEditSrc.ISCONTAINERSOC, DestValue = orderEditDest.ISCONTAINERSOC });
                }
                // This is the last order check, so a remark change, when present, is always the
                // final entry. A property added to the order model is never reported unless a
                // check is added in this branch, and in the confirm branch too if it should appear
                // in both histories.
                if (orderEditSrc.REMARK != orderEditDest.REMARK)
                {
                    result.Add(new ChangeLog { Field = "REMARK", Title = LangAll.LabelREMARK, SrcValue = orderEditSrc.REMARK, DestValue = orderEditDest.REMARK });
                }
            }
            else if (src.Module == OpLogModule.Confirm.ToString())
            {
                // The confirmation branch parses both payloads as ConfirmEditViewModel, with the
                // same Newtonsoft defaults and failure cases as the order branch. Again, only
                // src.Module chose this branch.
                var confirmEditSrc = JsonConvert.DeserializeObject<ConfirmEditViewModel>(src.JsonValue);
                var confirmEditDest = JsonConvert.DeserializeObject<ConfirmEditViewModel>(dest.JsonValue);

                // ORDNO is the only field guarded against null. An entry is added only when both
                // snapshots carry a value and the values differ. If src has null and dest has X,
                // or src has A and dest has null, nothing is reported. If src has A and dest has
                // B, one ORDNO entry is added, and it comes first in the list.
                if (confirmEditSrc.ORDNO != null && confirmEditDest.ORDNO != null && confirmEditSrc.ORDNO != confirmEditDest.ORDNO)
                {
                    result.Add(new ChangeLog { Field = "ORDNO", Title = LangAll.LabelORDNO, SrcValue = confirmEditSrc.ORDNO, DestValue = confirmEditDest.ORDNO });
                }
                // From here on, the confirmation checks repeat the order branch's sequence of
                // fields, labels and comparisons. For the same edits, a confirmation's list
                // therefore matches an order's list, apart from a possible leading ORDNO entry.
                if (confirmEditSrc.BSSTATUS != confirmEditDest.BSSTATUS)
                {
                    result.Add(new ChangeLog { Field = "BSSTATUS", Title = LangAll.LabelBSSTATUS, SrcValue = confirmEditSrc.BSSTATUS, DestValue = confirmEditDest.BSSTATUS });
                }
                if (confirmEditSrc.MBLNO != confirmEditDest.MBLNO)
                {
                    result.Add(new ChangeLog { Field = "MBLNO", Title = LangAll.LabelMBLNO, SrcValue = confirmEditSrc.MBLNO, DestValue = confirmEditDest.MBLNO });
                }
                if (confirmEditSrc.CONTRACTNO != confirmEditDest.CONTRACTNO)
                {
                    result.Add(new ChangeLog { Field = "CONTRACTNO", Title = LangAll.LabelCONTRACTNO, SrcValue = confirmEditSrc.CONTRACTNO, DestValue = confirmEditDest.CONTRACTNO });
                }
                if (confirmEditSrc.SHIPPER != confirmEditDest.SHIPPER)
                {
                    result.Add(new ChangeLog { Field = "SHIPPER", Title = LangAll.LabelSHIPPER, SrcValue = confirmEditSrc.SHIPPER, DestValue = confirmEditDest.SHIPPER });
                }
                if (confirmEditSrc.CONSIGNEE != confirmEditDest.CONSIGNEE)
                {
                    result.Add(new ChangeLog { Field = "CONSIGNEE", Title = LangAll.LabelCONSIGNEE, SrcValue = confirmEditSrc.CONSIGNEE, DestValue = confirmEditDest.CONSIGNEE });
                }
                if (confirmEditSrc.NOTIFYPARTY != confirmEditDest.NOTIFYPARTY)
                {
                    result.Add(new ChangeLog { Field = "NOTIFYPARTY", Title = LangAll.LabelNOTIFYPARTY, SrcValue = confirmEditSrc.NOTIFYPARTY, DestValue = confirmEditDest.NOTIFYPARTY });
                }
                if (confirmEditSrc.YARD != confirmEditDest.YARD)
                {
                    result.Add(new ChangeLog { Field = "YARD", Title = LangAll.LabelYARD, SrcValue = confirmEditSrc.YARD, DestValue = confirmEditDest.YARD });
                }
                if (confirmEditSrc.VESSELID != confirmEditDest.VESSELID)
                {
                    result.Add(new ChangeLog { Field = "VESSELID", Title = LangAll.LabelVESSELID, SrcValue = confirmEditSrc.VESSELID, DestValue = confirmEditDest.VESSELID });
                }
                if (confirmEditSrc.VESSEL != confirmEditDest.VESSEL)
                {
                    result.Add(new ChangeLog { Field = "VESSEL", Title = LangAll.LabelVESSEL, SrcValue = confirmEditSrc.VESSEL, DestValue = confirmEditDest.VESSEL });
                }
                if (confirmEditSrc.VOYNO != confirmEditDest.VOYNO)
                {
                    result.Add(new ChangeLog { Field = "VOYNO", Title = LangAll.LabelVOYNO, SrcValue = confirmEditSrc.VOYNO, DestValue = confirmEditDest.VOYNO });
                }
                // ETD is compared here exactly as in the order branch, with no tolerance or
                // normalization, so any difference in the stored value is reported.
                if (confirmEditSrc.ETD != confirmEditDest.ETD)
                {
                    result.Add(new ChangeLog { Field = "ETD", Title = LangAll.LabelETD, SrcValue = confirmEditSrc.ETD, DestValue = confirmEditDest.ETD });
                }
                // The location ID and name pairs again produce separate entries, ID before name,
                // mirroring the order branch so both histories read in the same field order.
                if (confirmEditSrc.PLACERECEIPTID != confirmEditDest.PLACERECEIPTID)
                {
                    result.Add(new ChangeLog { Field = "PLACERECEIPTID", Title = LangAll.LabelPLACERECEIPTID, SrcValue = confirmEditSrc.PLACERECEIPTID, DestValue = confirmEditDest.PLACERECEIPTID });
                }
                if (confirmEditSrc.PLACERECEIPT != confirmEditDest.PLACERECEIPT)
                {
                    result.Add(new ChangeLog { Field = "PLACERECEIPT", Title = LangAll.LabelPLACERECEIPT, SrcValue = confirmEditSrc.PLACERECEIPT, DestValue = confirmEditDest.PLACERECEIPT });
                }
                if (confirmEditSrc.PORTLOADID != confirmEditDest.PORTLOADID)
                {
                    result.Add(new ChangeLog { Field = "PORTLOADID", Title = LangAll.LabelPORTLOADID, SrcValue = confirmEditSrc.PORTLOADID, DestValue = confirmEditDest.PORTLOADID });
                }
                if (confirmEditSrc.PORTLOAD != confirmEditDest.PORTLOAD)
                {
                    result.Add(new ChangeLog { Field = "PORTLOAD", Title = LangAll.LabelPORTLOAD, SrcValue = confirmEditSrc.PORTLOAD, DestValue = confirmEditDest.PORTLOAD });
                }
                if (confirmEditSrc.PORTDISCHARGEID != confirmEditDest.PORTDISCHARGEID)
                {
                    result.Add(new ChangeLog { Field = "PORTDISCHARGEID", Title = LangAll.LabelPORTDISCHARGEID, SrcValue = confirmEditSrc.PORTDISCHARGEID, DestValue = confirmEditDest.PORTDISCHARGEID });
                }
                if (confirmEditSrc.PORTDISCHARGE != confirmEditDest.PORTDISCHARGE)
                {
                    result.Add(new ChangeLog { Field = "PORTDISCHARGE", Title = LangAll.LabelPORTDISCHARGE, SrcValue = confirmEditSrc.PORTDISCHARGE, DestValue = confirmEditDest.PORTDISCHARGE });
                }
                if (confirmEditSrc.PLACEDELIVERYID != confirmEditDest.PLACEDELIVERYID)
                {
                    result.Add(new ChangeLog { Field = "PLACEDELIVERYID", Title = LangAll.LabelPLACEDELIVERYID, SrcValue = confirmEditSrc.PLACEDELIVERYID, DestValue = confirmEditDest.PLACEDELIVERYID });
                }
                if (confirmEditSrc.PLACEDELIVERY != confirmEditDest.PLACEDELIVERY)
                {
                    result.Add(new ChangeLog { Field = "PLACEDELIVERY", Title = LangAll.LabelPLACEDELIVERY, SrcValue = confirmEditSrc.PLACEDELIVERY, DestValue = confirmEditDest.PLACEDELIVERY });
                }
                if (confirmEditSrc.DESTINATIONID != confirmEditDest.DESTINATIONID)
                {
                    result.Add(new ChangeLog { Field = "DESTINATIONID", Title = LangAll.LabelDESTINATIONID, SrcValue = confirmEditSrc.DESTINATIONID, DestValue = confirmEditDest.DESTINATIONID });
                }
                if (confirmEditSrc.DESTINATION != confirmEditDest.DESTINATION)
                {
                    result.Add(new ChangeLog { Field = "DESTINATION", Title = LangAll.LabelDESTINATION, SrcValue = confirmEditSrc.DESTINATION, DestValue = confirmEditDest.DESTINATION });
                }
                // Same stale-name caveat as in the order branch: the Field literals for NOBILL and
                // COPYNOBILLL must be kept in step with the property names by hand.
                if (confirmEditSrc.NOBILL != confirmEditDest.NOBILL)
                {
                    result.Add(new ChangeLog { Field = "NOBILL", Title = LangAll.LabelNOBILL, SrcValue = confirmEditSrc.NOBILL, DestValue = confirmEditDest.NOBILL });
                }
                if (confirmEditSrc.COPYNOBILLL != confirmEditDest.COPYNOBILLL)
                {
                    result.Add(new ChangeLog { Field = "COPYNOBILLL", Title = LangAll.LabelCOPYNOBILLL, SrcValue = confirmEditSrc.COPYNOBILLL, DestValue = confirmEditDest.COPYNOBILLL });
                }
                if (confirmEditSrc.ISSUETYPE != confirmEditDest.ISSUETYPE)
                {
                    result.Add(new ChangeLog { Field = "ISSUETYPE", Title = LangAll.LabelISSUETYPE, SrcValue = confirmEditSrc.ISSUETYPE, DestValue = confirmEditDest.ISSUETYPE });
                }
                if (confirmEditSrc.ISSUEPLACEID != confirmEditDest.ISSUEPLACEID)
                {
                    result.Add(new ChangeLog { Field = "ISSUEPLACEID", Title = LangAll.LabelISSUEPLACEID, SrcValue = confirmEditSrc.ISSUEPLACEID, DestValue = confirmEditDest.ISSUEPLACEID });
                }
                if (confirmEditSrc.ISSUEPLACE != confirmEditDest.ISSUEPLACE)
                {
                    result.Add(new ChangeLog { Field = "ISSUEPLACE", Title = LangAll.LabelISSUEPLACE, SrcValue = confirmEditSrc.ISSUEPLACE, DestValue = confirmEditDest.ISSUEPLACE });
                }
                if (confirmEditSrc.BLFRT != confirmEditDest.BLFRT)
                {
                    result.Add(new ChangeLog { Field = "BLFRT", Title = LangAll.LabelBLFRT, SrcValue = confirmEditSrc.BLFRT, DestValue = confirmEditDest.BLFRT });
                }
                if (confirmEditSrc.PREPARDAT != confirmEditDest.PREPARDAT)
                {
                    result.Add(new ChangeLog { Field = "PREPARDAT", Title = LangAll.LabelPREPARDAT, SrcValue = confirmEditSrc.PREPARDAT, DestValue = confirmEditDest.PREPARDAT });
                }
                if (confirmEditSrc.PAYABLEAT != confirmEditDest.PAYABLEAT)
                {
                    result.Add(new ChangeLog { Field = "PAYABLEAT", Title = LangAll.LabelPAYABLEAT, SrcValue = confirmEditSrc.PAYABLEAT, DestValue = confirmEditDest.PAYABLEAT });
                }
                if (confirmEditSrc.SERVICE != confirmEditDest.SERVICE)
                {
                    result.Add(new ChangeLog { Field = "SERVICE", Title = LangAll.LabelSERVICE, SrcValue = confirmEditSrc.SERVICE, DestValue = confirmEditDest.SERVICE });
                }
                if (confirmEditSrc.MARKS != confirmEditDest.MARKS)
                {
                    result.Add(new ChangeLog { Field = "MARKS", Title = LangAll.LabelMARKS, SrcValue = confirmEditSrc.MARKS, DestValue = confirmEditDest.MARKS });
                }
                if (confirmEditSrc.HSCODE != confirmEditDest.HSCODE)
                {
                    result.Add(new ChangeLog { Field = "HSCODE", Title = LangAll.LabelHSCODE, SrcValue = confirmEditSrc.HSCODE, DestValue = confirmEditDest.HSCODE });
                }
                if (confirmEditSrc.DESCRIPTION != confirmEditDest.DESCRIPTION)
                {
                    result.Add(new ChangeLog { Field = "DESCRIPTION", Title = LangAll.LabelDESCRIPTION, SrcValue = confirmEditSrc.DESCRIPTION, DestValue = confirmEditDest.DESCRIPTION });
                }
                // As in the order branch, PKGS, KINDPKGS, KGS and CBM each yield an entry only
                // when their own stored values differ.
                if (confirmEditSrc.PKGS != confirmEditDest.PKGS)
                {
                    result.Add(new ChangeLog { Field = "PKGS", Title = LangAll.LabelPKGS, SrcValue = confirmEditSrc.PKGS, DestValue = confirmEditDest.PKGS });
                }
                if (confirmEditSrc.KINDPKGS != confirmEditDest.KINDPKGS)
                {
                    result.Add(new ChangeLog { Field = "KINDPKGS", Title = LangAll.LabelKINDPKGS, SrcValue = confirmEditSrc.KINDPKGS, DestValue = confirmEditDest.KINDPKGS });
                }
                if (confirmEditSrc.KGS != confirmEditDest.KGS)
                {
                    result.Add(new ChangeLog { Field = "KGS", Title = LangAll.LabelKGS, SrcValue = confirmEditSrc.KGS, DestValue = confirmEditDest.KGS });
                }
                if (confirmEditSrc.CBM != confirmEditDest.CBM)
                {
                    result.Add(new ChangeLog { Field = "CBM", Title = LangAll.LabelCBM, SrcValue = confirmEditSrc.CBM, DestValue = confirmEditDest.CBM });
                }
                if (confirmEditSrc.CNTRTOTAL != confirmEditDest.CNTRTOTAL)
                {
                    result.Add(new ChangeLog { Field = "CNTRTOTAL", Title = LangAll.LabelCNTRTOTAL, SrcValue = confirmEditSrc.CNTRTOTAL, DestValue = confirmEditDest.CNTRTOTAL });
                }
                if (confirmEditSrc.CARRIER != confirmEditDest.CARRIER)
                {
                    result.Add(new ChangeLog { Field = "CARRIER", Title = LangAll.LabelCARRIER, SrcValue = confirmEditSrc.CARRIER, DestValue = confirmEditDest.CARRIER });
                }
                if (confirmEditSrc.CARGOID != confirmEditDest.CARGOID)
                {
                    result.Add(new ChangeLog { Field = "CARGOID", Title = LangAll.LabelCARGOID, SrcValue = confirmEditSrc.CARGOID, DestValue = confirmEditDest.CARGOID });
                }
                // The DCLASS through DLABEL fields mirror the order branch one for one, so a field
                // added to one branch's list should be added to the other to keep the two
                // histories comparable.
                if (confirmEditSrc.DCLASS != confirmEditDest.DCLASS)
                {
                    result.Add(new ChangeLog { Field = "DCLASS", Title = LangAll.LabelDCLASS, SrcValue = confirmEditSrc.DCLASS, DestValue = confirmEditDest.DCLASS });
                }
                if (confirmEditSrc.DUNNO != confirmEditDest.DUNNO)
                {
                    result.Add(new ChangeLog { Field = "DUNNO", Title = LangAll.LabelDUNNO, SrcValue = confirmEditSrc.DUNNO, DestValue = confirmEditDest.DUNNO });
                }
                if (confirmEditSrc.DPAGE != confirmEditDest.DPAGE)
                {
                    result.Add(new ChangeLog { Field = "DPAGE", Title = LangAll.LabelDPAGE, SrcValue = confirmEditSrc.DPAGE, DestValue = confirmEditDest.DPAGE });
                }
                if (confirmEditSrc.DLABEL != confirmEditDest.DLABEL)
                {
                    result.Add(new ChangeLog { Field = "DLABEL", Title = LangAll.LabelDLABEL, SrcValue = confirmEditSrc.DLABEL, DestValue = confirmEditDest.DLABEL });
                }
                if (confirmEditSrc.LINKMAN != confirmEditDest.LINKMAN)
                {
                    result.Add(new ChangeLog { Field = "LINKMAN", Title = LangAll.LabelLINKMAN, SrcValue = confirmEditSrc.LINKMAN, DestValue = confirmEditDest.LINKMAN });
                }
                // The temperature, ventilation and humidity checks are independent, and their
                // entries keep the order written here.
                if (confirmEditSrc.TEMPID != confirmEditDest.TEMPID)
                {
                    result.Add(new ChangeLog { Field = "TEMPID", Title = LangAll.LabelTEMPID, SrcValue = confirmEditSrc.TEMPID, DestValue = confirmEditDest.TEMPID });
                }
                if (confirmEditSrc.TEMPSET != confirmEditDest.TEMPSET)
                {
                    result.Add(new ChangeLog { Field = "TEMPSET", Title = LangAll.LabelTEMPSET, SrcValue = confirmEditSrc.TEMPSET, DestValue = confirmEditDest.TEMPSET });
                }
                if (confirmEditSrc.REEFERF != confirmEditDest.REEFERF)
                {
                    result.Add(new ChangeLog { Field = "REEFERF", Title = LangAll.LabelREEFERF, SrcValue = confirmEditSrc.REEFERF, DestValue = confirmEditDest.REEFERF });
                }
                if (confirmEditSrc.HUMIDITY != confirmEditDest.HUMIDITY)
                {
                    result.Add(new ChangeLog { Field = "HUMIDITY", Title = LangAll.LabelHUMIDITY, SrcValue = confirmEditSrc.HUMIDITY, DestValue = confirmEditDest.HUMIDITY });
                }
                if (confirmEditSrc.ISCONTAINERSOC != confirmEditDest.ISCONTAINERSOC)
                {
                    result.Add(new ChangeLog { Field = "ISCONTAINERSOC", Title = LangAll.LabelISCONTAINERSOC, SrcValue = confirmEditSrc.ISCONTAINERSOC, DestValue = confirmEditDest.ISCONTAINERSOC });
                }
                // This is the last confirmation check, so REMARK is always the final entry when it
                // changed. Any new confirmation field needs its own check here, with a matching
                // LangAll label.
                if (confirmEditSrc.REMARK != confirmEditDest.REMARK)
                {
                    result.Add(new ChangeLog { Field = "REMARK", Title = LangAll.LabelREMARK, SrcValue = confirmEditSrc.REMARK, DestValue = confirmEditDest.REMARK });
                }
            }
            // The list is returned in check order, not grouped by kind or sorted by label. Callers
            // that display it get the field order fixed by the sequence of checks above.
            return result;
        }
    }
}
