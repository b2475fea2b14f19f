using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telremex.Data.VSPEditor90
{
    internal static partial class Utilities
    {
        /// <summary>
        /// Connection painter.
        /// </summary>
        internal static partial class ConnectionPainter
        {
            /// <summary>
            /// Gets the tree node for a function.
            /// </summary>
            /// <remarks>
            /// null, if <paramref name="dataItem"/> is null.
            /// </remarks>
            /// <param name="dataItem">The FunctionObject to display.</param>
            /// <param name="theTreeNode">The Telremex.Data.VSPEditor.Controls.IControlPainter to complete.</param>
            internal static Telremex.Data.VSPEditor90.Controls.FunctionTreeNode GetFunctionPainter(Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject dataItem, Telremex.Data.VSPEditor.Controls.IControlPainter theTreeNode)
            {
                // Returning null here lets the node-based overload forward a failed lookup without
                // its own extra check.
                if (dataItem == null) return null;

                return new Telremex.Data.VSPEditor90.Controls.FunctionTreeNode(dataItem, theTreeNode);
            }

            /// <summary>
            /// Gets the tree node for a function.
            /// </summary>
            /// <remarks>
            /// null, if the data item of <paramref name="dataItem"/> is not a FunctionObject.
            /// </remarks>
            /// <param name="dataItem">The Telremex.Data.VSPEditor.Controls.TreeNodeExt.</param>
            /// <param name="theTreeNode">The Telremex.Data.VSPEditor.Controls.IControlPainter to complete.</param>
            internal static Telremex.Data.VSPEditor90.Controls.FunctionTreeNode GetFunctionPainter(Telremex.Data.VSPEditor.Controls.SmallAccordionTreeView.TreeNodeExt dataItem, Telremex.Data.VSPEditor.Controls.IControlPainter theTreeNode)
            {
                // A node whose data item is null or of any other type yields null, so callers can
                // try both the function and the procedure overload on the same node and keep
                // whichever one is not null.
                if (dataItem == null || !(dataItem.DataItem is Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject)) return null;

                // The type test above guarantees this cast succeeds, so fo is never null when
                // passed on.
                Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject fo = dataItem.DataItem as Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject;
                // Delegating keeps the node construction in one overload, so both entry points
                // build the node the same way.
                return GetFunctionPainter(fo, theTreeNode);
            }

            /// <summary>
            /// Gets the tree node for a procedure.
            /// </summary>
            /// <remarks>
            /// null, if <paramref name="dataItem"/> is null.
            /// </remarks>
            /// <param name="dataItem">The ProcedureObject to display.</param>
            /// <param name="theTreeNode">The Telremex.Data.VSPEditor.Controls.IControlPainter to complete.</param>
            internal static Telremex.Data.VSPEditor90.Controls.ProcedureTreeNode GetProcedurePainter(Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject dataItem, Telremex.Data.VSPEditor.Controls.IControlPainter theTreeNode)
            {
                // Null input gives null, matching the function overload, so callers treat both
                // kinds alike.
                if (dataItem == null) return null;

                return new Telremex.Data.VSPEditor90.Controls.ProcedureTreeNode(dataItem, theTreeNode);
            }

            /// <summary>
            /// Gets the tree node for a procedure.
            /// </summary>
            /// <remarks>
            /// null, if the data item of <paramref name="dataItem"/> is not a ProcedureObject.
            /// </remarks>
            /// <param name="dataItem">The Telremex.Data.VSPEditor.Controls.TreeNodeExt.</param>
            /// <param name="theTreeNode">The Telremex.Data.VSPEditor.Controls.IControlPainter to complete.</param>
            internal static Telremex.Data.VSPEditor90.Controls.ProcedureTreeNode GetProcedurePainter(Telremex.Data.VSPEditor.Controls.SmallAccordionTreeView.TreeNodeExt dataItem, Telremex.Data.VSPEditor.Controls.IControlPainter theTreeNode)
            {
                // As with functions, a node holding a FunctionObject or nothing yields null
                // instead of throwing.
                if (dataItem == null || !(dataItem.DataItem is Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject)) return null;

                // The preceding type check makes this cast non-null.
                Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject po = dataItem.DataItem as Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject;
                return GetProcedurePainter(po, theTreeNode);
            }
        }

        /// <summary>
        /// Class StoredProcedure.
        /// </summary>
        internal static class StoredProcedure
        {
            /// <summary>
            /// Returns the stored procedure template script.
            /// </summary>
            /// <param name="dataProvider">The <see cref="Microsoft.Data.ConnectionUI.DataProvider"/> to get the template for.</param>
            /// <returns>A string of the stored procedure template script.</returns>
            internal static string GetProviderSpTemplateScript(Microsoft.Data.ConnectionUI.DataProvider dataProvider)
            {
                // The provider is matched by comparing against the four known DataProvider
                // instances, so only those exact objects select a template; any other provider,
                // including null, falls through.
                if (dataProvider == Microsoft.Data.ConnectionUI.DataProvider.OdbcDataProvider)
                {
                    return SpTemplateScripts.OdbcSpTemplateString;
                }
                else if (dataProvider == Microsoft.Data.ConnectionUI.DataProvider.OleDBDataProvider)
                {
                    return SpTemplateScripts.OleDbSpTemplateString;
                }
                else if (dataProvider == Microsoft.Data.ConnectionUI.DataProvider.OracleDataProvider)
                {
                    return SpTemplateScripts.OracleSpTemplateString;
                }
                else if (dataProvider == Microsoft.Data.ConnectionUI.DataProvider.SqlDataProvider)
                {
                    return SpTemplateScripts.SqlServerSpTemplateString;
                }
                // An unrecognised provider yields an empty script, not null, so callers can insert
                // the result into an editor without a null check but must test for empty to detect
                // the case.
                return string.Empty;
            }
        }

        /// <summary>
        /// Visual Studio UI methods.
        /// </summary>
        internal static partial class VisualStudioUI
        {
            /// <summary>
            /// Provides a static class to show messages and dialogues.
            /// </summary>
            internal static class MessageDialog
            {
                #region Methods (6) 

                /// <summary>
                /// Shows an error message box.
                /// </summary>
                /// <param name="body">The body.</param>
                /// <param name="dialogCaption">The dialog caption.</param>
                internal static DialogResult ShowError(string body, string dialogCaption)
                {
                    // The shell comes from the global service provider, so this only works once a
                    // Visual Studio package has been sited; outside the IDE the service is missing
                    // and the cast or the call fails.
                    IVsUIShell vsUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                    // ShowMessageBox takes the CLSID by ref, so a local copy of Guid.Empty is
                    // needed; the empty value means no class id is passed to the shell.
                    Guid tempGuid = Guid.Empty;
                    int result;
                    // A failing HRESULT from the shell is raised as an exception here, so callers
                    // see an exception instead of a silent default result; result is only read
                    // after a successful call.
                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(vsUIShell.ShowMessageBox(
                        0u,
                        ref tempGuid,
                        dialogCaption,
                        body,
                        string.Empty,
                        0u,
                        OLEMSGBUTTON.OLEMSGBUTTON_OK,
                        OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                        OLEMSGICON.OLEMSGICON_CRITICAL,
                        0,
                        out result));
                    // The shell returns a raw integer button id; the conversion to a Windows Forms
                    // DialogResult keeps callers free of shell interop types.
                    return (DialogResult)result;
                }

                /// <summary>
                /// Shows the UI message box.
                /// </summary>
                /// <param name="body">The body.</param>
                /// <param name="dialogCaption">The dialog caption.</param>
                internal static DialogResult ShowMessage(string body, string dialogCaption)
                {
                    IVsUIShell vsUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                    Guid tempGuid = Guid.Empty;
                    int result;
                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(vsUIShell.ShowMessageBox(
                        0u,
                        ref tempGuid,
                        dialogCaption,
                        body,
                        string.Empty,
                        0u,
                        OLEMSGBUTTON.OLEMSGBUTTON_OK,
                        OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                        OLEMSGICON.OLEMSGICON_INFO,
                        0,
                        out result));
                    return (DialogResult)result;
                }

                /// <summary>
                /// Shows the UI message box.
                /// </summary>
                /// <param name="olemsgIcon">The icon.</param>
                /// <param name="button">The buttons.</param>
                /// <param name="defaultButton">The default button.</param>
                /// <param name="body">The body.</param>
                /// <param name="dialogCaption">The dialog caption.</param>
                internal static DialogResult ShowMessage(OLEMSGICON olemsgIcon, OLEMSGBUTTON button, OLEMSGDEFBUTTON defaultButton,
                    string body, string dialogCaption)
                {
                    IVsUIShell vsUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                    Guid tempGuid = Guid.Empty;
                    int result;
                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(vsUIShell.ShowMessageBox(
                        0u,
                        ref tempGuid,
                        dialogCaption,
                        body,
                        string.Empty,
                        0u,
                        button,
                        defaultButton,
                        olemsgIcon,
                        0,
                        out result));
                    return (DialogResult)result;
                }

                /// <summary>
                /// Shows the UI message box.
                /// </summary>
                /// <param name="serviceProvider">The service provider.</param>
                /// <param name="olemsgIcon">The icon.</param>
                /// <param name="button">The buttons.</param>
                /// <param name="defaultButton">The default button.</param>
                /// <param name="body">The body.</param>
                /// <param name="dialogCaption">The dialog caption.</param>
                internal static DialogResult ShowMessage(IServiceProvider serviceProvider, OLEMSGICON olemsgIcon, OLEMSGBUTTON button,
                    OLEMSGDEFBUTTON defaultButton, string body, string dialogCaption)
                {
                    // Unlike the other overloads, the shell is taken from the given provider, so a
                    // caller sited in its own window can supply it; serviceProvider must not be
                    // null and must offer SVsUIShell.
                    IVsUIShell vsUIShell = (IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell));
                    Guid tempGuid = Guid.Empty;
                    int result;
                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(vsUIShell.ShowMessageBox(
                        0u,
                        ref tempGuid,
                        dialogCaption,
                        body,
                        string.Empty,
                        0u,
                        button,
                        defaultButton,
                        olemsgIcon,
                        0,
                        out result));
                    return (DialogResult)result;
                }

                /// <summary>
                /// Shows a yes/no question message box.
                /// </summary>
                /// <param name="body">The body.</param>
                /// <param name="dialogCaption">The dialog caption.</param>
                internal static DialogResult ShowQuestion(string body, string dialogCaption)
                {
                    IVsUIShell vsUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                    Guid tempGuid = Guid.Empty;
                    int result;
                    // The second button, No, is the default, so pressing Enter does not confirm
                    // the question by accident.
                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(vsUIShell.ShowMessageBox(
                        0u,
                        ref tempGuid,
                        dialogCaption,
                        body,
                        string.Empty,
                        0u,
                        OLEMSGBUTTON.OLEMSGBUTTON_YESNO,
                        OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_SECOND,
                        OLEMSGICON.OLEMSGICON_QUERY,
                        0,
                        out result));
                    return (DialogResult)result;
                }

                /// <summary>
                /// Shows an OK/Cancel warning message box.
                /// </summary>
                /// <param name="body">The body.</param>
                /// <param name="dialogCaption">The dialog caption.</param>
                internal static DialogResult ShowWarning(string body, string dialogCaption)
                {
                    IVsUIShell vsUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                    Guid tempGuid = Guid.Empty;
                    int result;
                    // OK is the default button here, so Enter accepts the warning; callers must
                    // check for Cancel to back out.
                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(vsUIShell.ShowMessageBox(
                        0u,
                        ref tempGuid,
                        dialogCaption,
                        body,
                        string.Empty,
                        0u,
                        OLEMSGBUTTON.OLEMSGBUTTON_OKCANCEL,
                        OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                        OLEMSGICON.OLEMSGICON_WARNING,
                        0,
                        out result));
                    return (DialogResult)result;
                }

                #endregion Methods
            }
        }
    }
}
