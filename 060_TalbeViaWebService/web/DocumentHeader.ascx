<%@ Control Language="C#" Inherits="TalbeVia.WebService.DocumentHeader" %>
<asp:Label ID="lErr" runat="server" Visible="false" />
<asp:Panel ID="ContentPanel" runat="server">
    <asp:Label ID="lNum" runat="server" />
    <asp:Label ID="IdLabel" runat="server" />
    <asp:Repeater ID="AttributeRepeater" runat="server">
        <ItemTemplate><div><%# Eval("Key") %>: <%# Eval("Value") %></div></ItemTemplate>
    </asp:Repeater>
</asp:Panel>
