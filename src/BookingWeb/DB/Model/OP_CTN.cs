using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    [Table("OP_CTN")]
    public class OP_CTN
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Key]
        public string CTN_ID { get; set; }
        /// <summary>
        /// 订舱号
        /// </summary>
        public string ORDNO { get; set; }
        public string CTNALL { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int? CTNNUM { get; set; }
        /// <summary>
        /// TEU
        /// </summary>
        public int? TEU { get; set; }
        /// <summary>
        /// 箱号
        /// </summary>
        public string CNTRNO { get; set; }
        /// <summary>
        /// 封号
        /// </summary>
        public string SEALNO { get; set; }
        /// <summary>
        /// 件数
        /// </summary>
        public int? PKGS { get; set; }
        /// <summary>
        /// 包装种类
        /// </summary>
        public string KINDPKGS { get; set; }
        /// <summary>
        /// 毛重（KG）
        /// </summary>
        public decimal? KGS { get; set; }
        /// <summary>
        /// 货物体积(立方米)
        /// </summary>
        public decimal? CBM { get; set; }

        /// <summary>
        /// 空箱重
        /// </summary>
        public decimal? TAREWEIGHT { get; set; }
        public string CTNSTATUS { get; set; }
        public string WEIGHTYPE { get; set; }
        /// <summary>
        /// 称重重量
        /// </summary>
        public decimal? WEIGHKGS { get; set; }
        /// <summary>
        /// 称重联系人
        /// </summary>
        public string WEIGHATTN { get; set; }
        /// <summary>
        /// 称重机构名称
        /// </summary>
        public string VGMCONNCOM { get; set; }
        /// <summary>
        /// 称重机构电话
        /// </summary>
        public string WEIGHTEL { get; set; }
        /// <summary>
        /// 称重日期
        /// </summary>
        public string WEIGHDATE { get; set; }
        public string VGMADDR { get; set; }
        /// <summary>
        /// 称重机构邮箱
        /// </summary>
        public string VGMEMAIL { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string REMARK { get; set; }
    }
}
