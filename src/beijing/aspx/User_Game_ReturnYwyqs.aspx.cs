/*
 * Handles the return from a payment platform for a game top-up order. It reads the result from the
 * query string, splits the attach value into platform, member and area ids, and checks an
 * uppercase MD5 signature keyed with the platform's MD5Key. For a verified code "0" on an order
 * not yet paid, it marks the M_Payment record and the M_GM_Pay order as paid, asks GetHidden
 * whether the order should be hidden, and may insert the area's Sqlstr into M_GmSql. For verified
 * codes "1" to "4" it deletes both records so the user can pay again. GetHidden reads its rules
 * from the area's Rules XML, or from GameConfig.config when Rules is empty, through the two node
 * helpers.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Model;
using EvreTix.Common;
 using System.Xml;

public partial class User_Game_ReturnYwyqs : System.Web.UI.Page
{
     /// <summary>
     /// All these fields are created anew for each request, and Page_Load fills them before
     /// GetHidden reads b_GM_Pay and b_Game_Area.
     /// </summary>
     B_PayPlat bll = new B_PayPlat();
     B_Payment pay = new B_Payment();
    private string alipayNotifyURL = "";
    private string partner = "";
    private string key = "";
    /// <summary>
    /// Holds the order number taken from sp_billno. It is the key for both the order lookup and the
    /// payment lookup.
    /// </summary>
    private string v_oid = "";
    private string v_amount = "";
    private string notify_id = "";
    private string _input_charset = "";
    private string Status = "";
    M_PayPlat plat = new M_PayPlat();
    M_Payment pinfo = new M_Payment();
    B_Game b_Game = new B_Game();
    B_GM_Pay b_GM_Pay = new B_GM_Pay();
    B_Game_Area b_Game_Area = new B_Game_Area();
    M_GM_Pay m_GM_Pay = new M_GM_Pay();
    protected void Page_Load(object sender, EventArgs e)
    {
        string stateCode =Request.QueryString["pay_result"];
        string transid =Request.QueryString["transaction_id"];
        string mchid =Request.QueryString["bargainor_id"];
        string billNo =Request.QueryString["sp_billno"];
        string subPlat=Request.QueryString["pay_info"];
        string v_amount =Request.QueryString["total_fee"];
        string other =Request.QueryString["attach"];
        string agent=Request.QueryString["zidy_code"];
        string sign = Request.QueryString["sign"];
        // The local v_amount hides the field, so this line copies the returned amount into the
        // field.
        this.v_amount = v_amount;
        // Attach must carry at least four parts separated by the literal "{payonleysplit}". A
        // missing attach throws NullReferenceException, too few parts throws
        // IndexOutOfRangeException, and a non-numeric id throws FormatException.
        string[] attach = other.Split(new string[] { "{payonleysplit}" }, StringSplitOptions.None);
        int gPlatID =Convert.ToInt32(attach[0]);
        int memberID = Convert.ToInt32(attach[1]);
        int AreaID = Convert.ToInt32(attach[2]);
        string IsOnline = attach[3];

        // The GM that owns the area. GetHidden uses it to limit its order counts.
        int gmID = b_Game_Area.getGMIDByAreaID(AreaID);
          v_oid =billNo;


          m_GM_Pay = b_GM_Pay.GetPayBypmn(v_oid);
          // This is read before anything changes, so a repeated success notice for an already paid
          // order is shown again but not processed twice.
          bool paidBefore = m_GM_Pay.Status == 1;//已支付的订单重复返回时不再处理
          


        plat = bll.GetPayPlatByid(gPlatID);
        pinfo = pay.GetPaymentByName(v_oid);

        string md5Key = plat.MD5Key;
        
        // The signed text has the fields in this exact order, with the key last. The
        // transaction_id, pay_info and zidy_code values are not part of it. The check compares
        // against the uppercased MD5, and the string comparison is case-sensitive.
        string signOrgStr = "pay_result=" + stateCode + "&bargainor_id=" + mchid + "&sp_billno=" + billNo + "&total_fee=" + v_amount + "&attach=" + other + "&key=" + md5Key; 
        string sign1 = StringHelper.MD5(signOrgStr);
        if (sign != sign1.ToUpper())
        {
             Status = "支付失败！";
             // This status is changed only in memory and is not saved. It still blocks the points
             // step below.
             m_GM_Pay.Status = 0;

        }
        else
        {
            switch (stateCode)
            {
                
                 case "0":
                    Status = "支付成功！";
                    // A repeated success notice keeps the success text but skips every update.
                    if (paidBefore) break;

                    pinfo.Status = 1;
                    pinfo.PlatformInfo = "15173支付方式--即时到账";
                    pinfo.SuccessTime = DateTime.Now;
                    pay.Update(pinfo);

                    m_GM_Pay.Status = 1;
                    // GetHidden runs before InsertUpdate, so the current order, not yet at status
                    // 1 in storage, is left out of the counts that GetHidden makes.
                    m_GM_Pay.IsHidden = GetHidden(AreaID, gmID);
                    b_GM_Pay.InsertUpdate(m_GM_Pay);

                    break;
                // Codes "1" to "4" each set their own text and delete both records. Any other code
                // leaves Status empty and changes nothing.
                case "1":
                    Status = "商户号错误！";
                    m_GM_Pay.Status = 0;
                    ////释放之前创建的支付信息，以便用户重新支付操作
                    pay.Del(pinfo.PaymentID);

                    b_GM_Pay.GetDelete(m_GM_Pay.PayID);  
                    break;
                case "2":
                    Status = "签名错误！";
                    m_GM_Pay.Status = 0;
                    ////释放之前创建的支付信息，以便用户重新支付操作
                    pay.Del(pinfo.PaymentID);

                    b_GM_Pay.GetDelete(m_GM_Pay.PayID); 
                    break;
                case "3":
                    Status = "15173支付返回支付失败！";
                    m_GM_Pay.Status = 0;
                    ////释放之前创建的支付信息，以便用户重新支付操作
                    pay.Del(pinfo.PaymentID);

                    b_GM_Pay.GetDelete(m_GM_Pay.PayID); 
                    break;
                case "4":
                    Status = "15173支付返回支付不符！";
                    m_GM_Pay.Status = 0;
                    ////释放之前创建的支付信息，以便用户重新支付操作
                    pay.Del(pinfo.PaymentID);

                    b_GM_Pay.GetDelete(m_GM_Pay.PayID); 
                    break;
            }

        }



        
        // This runs only for a success that was recorded during this request.
        if (m_GM_Pay.Status == 1 && !paidBefore)
        {
            B_Game_Area area = new B_Game_Area();
            M_Game_Area m_Game_Area = area.searchGArea(AreaID);
            int point=m_Game_Area.PointMax;
           int con = m_Game_Area.Condition;
            // Condition 0 compares the paid amount with PointMax, and condition 1 compares the
            // order's stored Points with PointMax. For example, with PointMax 100 and total_fee
            // "150" under condition 0, the area's Sqlstr is inserted. Any other Condition value
            // inserts nothing.
            switch (con)
            {
                case 0:
                    if(DataConverter.CLng(v_amount)>=point){
                    B_GmSql bsql = new B_GmSql();
                    M_GmSql msql = new M_GmSql();

                    msql.ExecuteGid = AreaID;
                    msql.ExecuteSql = m_Game_Area.Sqlstr;
                    // The record is inserted with IsExecute set to 0.
                    msql.IsExecute = 0;
                    bsql.GetInsert(msql);}
                    break;
                case 1:
                    // The order is read again after InsertUpdate, so Points is the stored value.
                    M_GM_Pay gmPay = b_GM_Pay.GetPayBypmn(v_oid);
                    if (gmPay.Points >= point)
                    {
                        B_GmSql bsql = new B_GmSql();
                        M_GmSql msql = new M_GmSql();

                        msql.ExecuteGid = AreaID;
                        msql.ExecuteSql = m_Game_Area.Sqlstr;
                        msql.IsExecute = 0;
                        bsql.GetInsert(msql);
                    }
                    break;
                
            }
        }

        /////////////结果处理
      LblPlat.Text =plat.PayPlatName;
      // The labels show the result in every case, including a failed signature or an already paid
      // order.
      LblPayNum.Text = v_oid;
      LblMoney.Text = v_amount + "元";
      LblStatus.Text = Status;


    }
    /// <summary>
    /// 获取当前订单是隐藏订单还是非隐藏订单
    /// </summary>
    /// <param name="areaID">分区ID</param>
    /// <param name="GMID">分区所属GM的ID</param>
    /// <returns>返回1,隐藏订单 返回0,非隐藏订单</returns>
    private int GetHidden(int areaID, int GMID)
    {
        int gID = b_Game_Area.searchGArea(areaID).gID;
        DataTable dt = b_Game.searchGame(gID);
        if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["Doff"].ToString() == "1")
        {
            string xm = b_Game_Area.searchGArea(areaID).Rules;
            string doff = "";
            string unit = "";
            string distance = "";
            string degree = "";
            string money = "";
            bool isopen = false;
            // Rules stored on the area take priority. Only an empty Rules value falls back to the
            // config file.
            if (xm != "")
            {
                string isopen1 = GetSingleNodefordb(xm, "isopen");
                if (isopen1 == "open")
                {
                    isopen = true;
                    string ratio = GetSingleNodefordb(xm, "ratio");
                    doff = GetSingleNodefordb(xm, "doff");
                    unit = GetSingleNodefordb(xm, "unit");
                    distance = GetSingleNodefordb(xm, "distance");
                    string type = GetSingleNodefordb(xm, "type");
                    degree = GetSingleNodefordb(xm, "degree");
                    money = GetSingleNodefordb(xm, "money");
                }
            }
            else
            {
                string isopen1 = GetSingleNode("isopen");
                if (isopen1 == "open")
                {
                    isopen = true;
                    string ratio = GetSingleNode("ratio");
                    doff = GetSingleNode("doff");
                    unit = GetSingleNode("unit");
                    distance = GetSingleNode("distance");
                    string type = GetSingleNode("type");
                    degree = GetSingleNode("degree");
                    money = GetSingleNode("money");
                }
            }
            if (isopen)
            {
                b_GM_Pay.Select_Where("ishidden=0 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "*", "");
                // With no hidden orders this stays at MinValue, so the elapsed time is very large
                // and the gap test below passes.
                DateTime lastPayTime = System.DateTime.MinValue;
                DataTable dt1 = b_GM_Pay.Select_Where("ishidden=1 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "*", "");
                if (dt1 != null)
                {
                    // Sorting the view by PayTime in descending order makes DefaultView[0] the
                    // latest hidden order.
                    dt1.DefaultView.Sort = "PayTime desc";
                    if (dt1.Rows.Count >= 1)
                    {
                        lastPayTime = DataConverter.CDate(dt1.DefaultView[0]["PayTime"]);
                    }
                }
                // int.Parse throws FormatException when doff is empty or not a number, and the
                // node helpers return "" when a node is missing.
                int doffInt = int.Parse(doff);
                long leaveInt = 0;
                int minus = 0 - doffInt;
                DateTime firstPayTime = System.DateTime.MinValue;
                if (unit != "")
                {
                    // For example, with unit "hour" and doff "24", the window starts 24 hours ago,
                    // and a last hidden order from 30 hours ago gives leaveInt 30, which is
                    // greater than 24. Any other unit leaves leaveInt at 0, so the test fails when
                    // doff is not negative.
                    switch (unit)
                    {
                        case "day":
                            firstPayTime = DateTime.Now.AddDays(minus);
                            leaveInt = DateTime.Now.Subtract(lastPayTime).Days;
                            break;
                        case "hour":
                            firstPayTime = DateTime.Now.AddHours(minus);
                            leaveInt = (long)DateTime.Now.Subtract(lastPayTime).TotalHours;
                            break;
                        case "minute":
                            firstPayTime = DateTime.Now.AddMinutes(minus);
                            leaveInt = (long)DateTime.Now.Subtract(lastPayTime).TotalMinutes;
                            break;
                        case "sec":
                            firstPayTime = System.DateTime.Now.AddSeconds(minus);
                            leaveInt = (long)DateTime.Now.Subtract(lastPayTime).TotalSeconds;
                            break;
                    }
                }
                if (leaveInt > doffInt)
                {
                    // Only the Money of visible paid orders for this GM and area is summed, over
                    // the window from firstPayTime to now.
                    DataTable NextCheckDt = b_GM_Pay.Select_Where("PayTime < '" + System.DateTime.Now.ToString() + "' and PayTime > '" + firstPayTime.ToString() + "' and ishidden=0 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "Money", "");
                    double sumAmount = 0;
                    if (NextCheckDt != null && NextCheckDt.Rows.Count > 0)
                    {
                        for (int i = 0; i < NextCheckDt.Rows.Count; i++)
                        {
                            // The direct (double) cast unboxes the value, so the Money column must
                            // come back as double.
                            sumAmount += (double)NextCheckDt.Rows[i]["Money"];
                        }
                    }
                    double moneyDou = DataConverter.CDouble(money);
                    if (moneyDou <= sumAmount)
                    {
                        DataTable dt2 = b_GM_Pay.Select_Where("ishidden=1 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "*", "");
                        // Distance is always counted in days, whatever unit is set.
                        double minusDistance = 0 - DataConverter.CDouble(distance);
                        DateTime NextCheckTime = System.DateTime.Now.AddDays(minusDistance);
                        DataRow[] NextCheckRow2 = dt2.Select("PayTime<'" + System.DateTime.Now.ToString() + "' and PayTime>'" + NextCheckTime.ToString() + "'");
                        // Degree caps how many hidden orders may fall inside the distance window.
                        if (NextCheckRow2.Length < int.Parse(degree))
                        {
                            double ratio;
                            if (xm != null && xm != "")
                            {
                                ratio = DataConverter.CDouble(GetSingleNodefordb(xm, "ratio")) / 100;
                            }
                            else
                            {
                                ratio = DataConverter.CDouble(GetSingleNode("ratio")) / 100;
                            }
                            double isHiddenCount = DataConverter.CDouble(b_GM_Pay.isHidden(GMID, areaID));
                            double success = DataConverter.CDouble(b_GM_Pay.success(GMID, areaID));
                            double scale;
                            // This guard avoids dividing by zero. A scale of 0 means any positive
                            // ratio hides the order.
                            if (success == 0 || isHiddenCount == 0)
                            {
                                scale = 0;
                            }
                            else
                            {
                                scale = isHiddenCount / success;
                            }
                            // For example, with ratio "10" giving 0.1, 2 hidden orders and 30
                            // successful ones give a scale of about 0.067, so the method returns
                            // 1.
                            if (ratio > scale) return 1;
                        }
                    }
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// 从Config文件中取值
    /// </summary>
    /// <param name="Nodetree">节点</param>
    /// <returns></returns>
    private string GetSingleNode(string Nodetree)
    {
        try
        {
            string path = System.Web.HttpContext.Current.Server.MapPath("../../config/GameConfig.config");
            string xml = FileSystemObject.ReadFile(path);
            if (xml != "")
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.LoadXml(xml);
                XmlNode root = doc.SelectSingleNode("GameConfig");                

                string node = root.SelectSingleNode(Nodetree).InnerText;
                return node;
            }
            return "";
        }
        catch (Exception) { return ""; }
    }
    /// <summary>
    /// 从XML中取值
    /// </summary>
    /// <param name="XmlContent">XML内容</param>
    /// <param name="Nodetree">节点</param>
    /// <returns></returns>
    private string GetSingleNodefordb(string XmlContent, string Nodetree)
    {
        try
        {
            if (XmlContent != "")
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.LoadXml(XmlContent);
                XmlNode root = doc.SelectSingleNode("GameConfig");

                string node = root.SelectSingleNode(Nodetree).InnerText;
                return node;
            }
            return "";
        }
        catch (Exception) { return ""; }
    }
}
