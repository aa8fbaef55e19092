<%@ Page Language="C#" AutoEventWireup="true" CodeFile="User_Game_ReturnYwyqs.aspx.cs" Inherits="User_Game_ReturnYwyqs" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>支付结果</title></head>
<body>
    支付平台：<asp:Label ID="LblPlat" runat="server" /><br />
    支付编号：<asp:Label ID="LblPayNum" runat="server" /><br />
    支付金额：<asp:Label ID="LblMoney" runat="server" /><br />
    支付状态：<asp:Label ID="LblStatus" runat="server" />
</body>
</html>
