/*
 * Designer for the connection component. It keeps the base designer's setup, shows only a
 * SecureFTPConnectionActionList as its action list, and uses ComponentVerbs as its verbs.
 */
using System.CodeDom;
using FtpDesign;
using System.ComponentModel;
using EnterpriseDT.Net.Ftp;
using System.ComponentModel.Design;
using EnterpriseDT.Net.Ftp.Design;
using System.ComponentModel.Design.Serialization;

namespace FtpDesigner {
internal class ConnectionDesigner : FtpConnectionDesigner {
    public override void Initialize(IComponent component) {
        base.Initialize(component);
        // Runs after base initialization so that any lists the base added are dropped.
        actionLists.Clear();
        actionLists.Add(new SecureFTPConnectionActionList(component, this));
    }

    internal override FtpDesignerVerbs NewVerbs(IComponent component) {
        return new ComponentVerbs(component);
    }
}
}
