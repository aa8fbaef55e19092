/*
 * Returns the Game rows for one gID as a DataTable through SqlHelper.
 */
using System.Data;
using EvreTix.Common;

namespace EvreTix.BLL
{
    public class B_Game
    {
        public DataTable searchGame(int gID)
        {
            return SqlHelper.ExecuteTable("select * from Game where gID=@p0", gID);
        }
    }
}
