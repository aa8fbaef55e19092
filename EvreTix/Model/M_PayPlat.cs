/*
 * Holds one PayPlat row, where GroupID selects it for a user group; the tests sign returns with
 * MD5Key.
 */
namespace EvreTix.Model
{
    /// <summary>
    /// 支付平台，表 PayPlat
    /// </summary>
    public class M_PayPlat
    {
        public int PayPlatID { get; set; }
        public string PayPlatName { get; set; } = "";
        public string MD5Key { get; set; } = "";
        public int GroupID { get; set; }
    }
}
