using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 提单集装箱内货物
    /// </summary>
    [Table("OP_CTN_DETAIL")]
    public class OP_CTN_DETAIL
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Key]
        public string GID { get; set; }
        public string CTN_ID { get; set; }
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
        /// 商品编码
        /// </summary>
        public string HSCODE { get; set; }
        /// <summary>
        /// 唛头
        /// </summary>
        public string MARKS { get; set; }
        /// <summary>
        /// 货物描述
        /// </summary>
        public string DESCRIPTION { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string REMARK { get; set; }
    }
}
