/*
 * Looks up game areas: all areas of a GM in AreaID order, a single area as an M_Game_Area model,
 * and the GMID of an area's owner.
 */
using System.Data;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_Game_Area
    {
        /// <summary>
        /// GM 的分区
        /// </summary>
        public DataTable searchAreaByGMID(int GMID)
        {
            return SqlHelper.ExecuteTable("select * from Game_Area where GMID=@p0 order by AreaID", GMID);
        }
        /// <summary>
        /// 分区所属 GM 的 ID
        /// </summary>
        public int getGMIDByAreaID(int areaID)
        {
            // An unknown areaID gives an empty model, so this returns 0 instead of throwing.
            return searchGArea(areaID).GMID;
        }
        public M_Game_Area searchGArea(int areaID)
        {
            return SqlHelper.GetModel<M_Game_Area>("select * from Game_Area where AreaID=@p0", areaID);
        }
    }
}
