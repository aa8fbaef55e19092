/*
 * Holds one Game_Area row, where GMID names the owning GM and gID names the Game row.
 */
namespace EvreTix.Model
{
    /// <summary>
    /// 游戏分区，表 Game_Area
    /// </summary>
    public class M_Game_Area
    {
        public int AreaID { get; set; }
        public string AreaName { get; set; } = "";
        public int GMID { get; set; }
        public int gID { get; set; }
        public int PointMax { get; set; }
        public int Condition { get; set; }
        public string Sqlstr { get; set; } = "";
        public string Rules { get; set; } = "";
    }
}
