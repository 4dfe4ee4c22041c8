<%@ Control Language="C#" Inherits="TalbeVia.WebService.DocumentFiles" %>
<asp:Label ID="InfoLabel" runat="server" />
<asp:Panel ID="ContainerPanel" runat="server">
    <asp:Repeater ID="FileRepeater" runat="server" />
    <asp:Panel ID="GridPanel" runat="server">
        <asp:GridView ID="gridDoc" runat="server" AutoGenerateColumns="true" />
    </asp:Panel>
</asp:Panel>
