/*
 * Maps one row of OP_SEAE_ORDER to a flat entity that BookingDB exposes as Orders. It has no
 * navigation properties, so container rows are matched only through string values such as ORDNO,
 * which OP_CTN also holds. Entity Framework maps each property to the column of the same name, so
 * renaming a property changes which column it reads and writes. All DateTime, int and decimal
 * properties are nullable, so unset values are stored as NULL rather than as defaults.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    [Table("OP_SEAE_ORDER")]
    public class OP_SEAE_ORDER
    {
        /// <summary>
        /// ORDNO is a string key with no DatabaseGenerated attribute, so the caller must assign a
        /// unique value before adding the entity; a second order with the same value cannot be
        /// saved.
        /// </summary>
        [Key]
        public string ORDNO { get; set; }
        public string BSNO { get; set; }
        public string BSSTATUS { get; set; }
        public string SISTATUS { get; set; }
        public DateTime? BSDATE { get; set; }
        public string MBLNO { get; set; }
        public string HBLNO { get; set; }
        public string ORDERNO { get; set; }
        public string CONTRACTNO { get; set; }
        public string SERVICECONTRACTNO { get; set; }
        public string SHIPPERID { get; set; }
        public string CONSIGNEEID { get; set; }
        public string NOTIFYPARTYID { get; set; }
        public string SHIPPER { get; set; }
        public string CONSIGNEE { get; set; }
        public string NOTIFYPARTY { get; set; }
        public string NOTIFYPARTY2 { get; set; }
        public string YARD { get; set; }
        public string VESSELID { get; set; }
        public string VESSEL { get; set; }
        public string VOYNO { get; set; }
        /// <summary>
        /// A booking without these dates saves NULL rather than DateTime.MinValue, so readers must
        /// check HasValue before using them.
        /// </summary>
        public DateTime? ETD { get; set; }
        public DateTime? CLOSINGDATE { get; set; }
        public DateTime? CLOSEDOCDATE { get; set; }
        public DateTime? ETA { get; set; }
        public string PLACERECEIPTID { get; set; }
        public string PLACERECEIPT { get; set; }
        public string PORTLOADID { get; set; }
        public string PORTLOAD { get; set; }
        public string PORTDISCHARGEID { get; set; }
        public string PORTDISCHARGE { get; set; }
        public string PLACEDELIVERYID { get; set; }
        public string PLACEDELIVERY { get; set; }
        public string DESTINATIONID { get; set; }
        public string DESTINATION { get; set; }
        public string NOBILL { get; set; }
        public string COPYNOBILLL { get; set; }
        public string ISSUETYPE { get; set; }
        public DateTime? ISSUEDATE { get; set; }
        public string ISSUEPLACEID { get; set; }
        public string ISSUEPLACE { get; set; }
        public string BLFRT { get; set; }
        public string PREPARDAT { get; set; }
        public string PAYABLEAT { get; set; }
        public string SERVICE { get; set; }
        public string MARKS { get; set; }
        public string HSCODE { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// PKGS is a whole count, while KGS and CBM are decimals so weight and volume keep
        /// fractions; all three stay NULL until set.
        /// </summary>
        public int? PKGS { get; set; }
        public string KINDPKGS { get; set; }
        public decimal? KGS { get; set; }
        public decimal? CBM { get; set; }
        public string CNTRTOTAL { get; set; }
        public string INPUTBY { get; set; }
        public string CARRIER { get; set; }
        public string CARGOID { get; set; }
        public string DCLASS { get; set; }
        public string DUNNO { get; set; }
        public string DPAGE { get; set; }
        public string DLABEL { get; set; }
        public string LINKMAN { get; set; }
        public string TEMPID { get; set; }
        public string TEMPSET { get; set; }
        /// <summary>
        /// 订舱温度类型。
        /// 1:℃
        /// 2:℉
        /// </summary>
        public string REEFERF { get; set; }
        /// <summary>
        /// 订舱温度。
        /// </summary>
        public string HUMIDITY { get; set; }
        /// <summary>
        /// ISCONTAINERSOC is a string, not a bool, so any flag it holds is compared as text.
        /// </summary>
        public string ISCONTAINERSOC { get; set; }
        public string REMARK { get; set; }
        public string EDIREMARK { get; set; }
        /// <summary>
        /// CREATETIME and MODIFYTIME carry no DatabaseGenerated attribute, so Entity Framework
        /// writes whatever the object holds, and leaving them unset stores NULL.
        /// </summary>
        public DateTime? CREATETIME { get; set; }
        public DateTime? MODIFYTIME { get; set; }
        public string MODIFYUSER { get; set; }
        public string USERID { get; set; }
        public string CORPID { get; set; }
        /// <summary>
        /// Shipper, consignee and notify party each repeat as a block of name, three address lines,
        /// city, province, postcode, country, contact and telephone, alongside the single SHIPPER,
        /// CONSIGNEE and NOTIFYPARTY strings above. Nothing in this class keeps the two forms in
        /// step.
        /// </summary>
        public string SHIPPERNAME { get; set; }
        public string SHIPPERADDR1 { get; set; }
        public string SHIPPERADDR2 { get; set; }
        public string SHIPPERADDR3 { get; set; }
        public string SHIPPERCITY { get; set; }
        public string SHIPPERPROVINCE { get; set; }
        public string SHIPPERPOSTCODE { get; set; }
        public string SHIPPERCOUNTRY { get; set; }
        public string SHIPPERATTN { get; set; }
        public string SHIPPERTEL { get; set; }
        public string CONSIGNEENAME { get; set; }
        public string CONSIGNEEADDR1 { get; set; }
        public string CONSIGNEEADDR2 { get; set; }
        public string CONSIGNEEADDR3 { get; set; }
        public string CONSIGNEECITY { get; set; }
        public string CONSIGNEEPROVINCE { get; set; }
        public string CONSIGNEEPOSTCODE { get; set; }
        /// <summary>
        /// The consignee country property is named CONSIGNEERCOUNTRY, unlike the pattern of the
        /// other two blocks, and maps to a column of that exact name.
        /// </summary>
        public string CONSIGNEERCOUNTRY { get; set; }
        public string CONSIGNEEATTN { get; set; }
        public string CONSIGNEETEL { get; set; }
        public string NOTIFYPARTYNAME { get; set; }
        public string NOTIFYPARTYADDR1 { get; set; }
        public string NOTIFYPARTYADDR2 { get; set; }
        public string NOTIFYPARTYADDR3 { get; set; }
        public string NOTIFYPARTYCITY { get; set; }
        public string NOTIFYPARTYPROVINCE { get; set; }
        public string NOTIFYPARTYPOSTCODE { get; set; }
        public string NOTIFYPARTYCOUNTRY { get; set; }
        public string NOTIFYPARTYATTN { get; set; }
        public string NOTIFYPARTYTEL { get; set; }
        public string EMAIL { get; set; }
        public string SALE_NAME { get; set; }
    }
}
