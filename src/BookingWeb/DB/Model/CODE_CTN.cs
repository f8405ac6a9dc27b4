using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【箱型字典表】
    /// </summary>
    [Table("CODE_CTN")]
    public class CODE_CTN
    {
        [Key]
        public string CTNID { get; set; }
        /// <summary>
        /// 尺码
        /// </summary>
        public string CTNSIZE { get; set; }
        /// <summary>
        /// 类性
        /// </summary>
        public string CTNTYPE { get; set; }

        public string CTN { get; set; }

        public string EDICODE { get; set; }
        /// <summary>
        /// 自重
        /// </summary>
        public decimal? CTNWEIGHT { get; set; }
        /// <summary>
        /// 英文解释
        /// </summary>
        public string EEXPLAIN { get; set; }
        /// <summary>
        /// 中文解释
        /// </summary>
        public string CEXPLAIN { get; set; }

        public string AFRCODE { get; set; }

        public decimal? TEU { get; set; }
        /// <summary>
        /// 装重量
        /// </summary>
        public decimal? DLIKGS { get; set; }
    }
}
