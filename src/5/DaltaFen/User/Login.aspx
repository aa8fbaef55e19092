<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Login.aspx.cs" Inherits="EvreTix.WebSite.User.Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>登录</title></head>
<body>
<form id="form1" runat="server">
    用户名：<asp:TextBox ID="UserName" runat="server" />
    密码：<asp:TextBox ID="Password" runat="server" TextMode="Password" />
    <asp:Button ID="LoginButton" runat="server" Text="登录" OnClick="Login_Click" />
    <asp:Label ID="Msg" runat="server" />
</form>
</body>
</html>
