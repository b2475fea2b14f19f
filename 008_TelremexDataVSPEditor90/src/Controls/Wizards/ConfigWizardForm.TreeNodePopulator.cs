/*
 * Turns progress reports from a schema load into grouped nodes and shared icons across three
 * object tree views. A string payload is shown as a progress message. A SchemaLoadResult is
 * matched by its Kind against each tree's primary, secondary and tertiary kinds and added as a
 * named group of item nodes. A dictionary of bitmaps rebuilds every tree's image list. Nodes refer
 * to icons only by key, so the icons appear once the bitmap report has filled the lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor90.DbProviders;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    internal partial class ConfigWizardForm : WizardFormBase
    {
        private partial class TreeNodePopulator : IWizardStep
        {
            /// <summary>
            /// The payload type alone decides the action; a report whose UserState matches none of
            /// the three types is ignored.
            /// </summary>
            private void OnSchemaLoadProgressChanged(object sender, ProgressChangedEventArgs e)
            {
                if (e.UserState is string)
                {
                    ShowProgressMessage(e.UserState as string);
                    return;
                }

                if (e.UserState is SchemaLoadResult)
                {
                    SchemaLoadResult result = e.UserState as SchemaLoadResult;

                    // Each tree is checked on its own, so one result can add a group to one, two
                    // or all three trees. Within a tree, only the first matching kind is used.
                    // Only primary groups pass true, so routine entries are only ever shown as a
                    // primary group.
                    if (firstTreePrimaryKind.Equals(result.Kind))
                        AddGroupNodes(firstObjectTreeView, primaryGroupText, primaryItemImageKey, result.Items, true);
                    else if (firstTreeSecondaryKind.Equals(result.Kind))
                        AddGroupNodes(firstObjectTreeView, secondaryGroupText, secondaryItemImageKey, result.Items, false);
                    else if (firstTreeTertiaryKind.Equals(result.Kind))
                        AddGroupNodes(firstObjectTreeView, tertiaryGroupText, tertiaryItemImageKey, result.Items, false);

                    if (secondTreePrimaryKind.Equals(result.Kind))
                        AddGroupNodes(secondObjectTreeView, primaryGroupText, primaryItemImageKey, result.Items, true);
                    else if (secondTreeSecondaryKind.Equals(result.Kind))
                        AddGroupNodes(secondObjectTreeView, secondaryGroupText, secondaryItemImageKey, result.Items, false);
                    else if (secondTreeTertiaryKind.Equals(result.Kind))
                        AddGroupNodes(secondObjectTreeView, tertiaryGroupText, tertiaryItemImageKey, result.Items, false);

                    if (thirdTreePrimaryKind.Equals(result.Kind))
                        AddGroupNodes(thirdObjectTreeView, primaryGroupText, primaryItemImageKey, result.Items, true);
                    else if (thirdTreeSecondaryKind.Equals(result.Kind))
                        AddGroupNodes(thirdObjectTreeView, secondaryGroupText, secondaryItemImageKey, result.Items, false);
                    else if (thirdTreeTertiaryKind.Equals(result.Kind))
                        AddGroupNodes(thirdObjectTreeView, tertiaryGroupText, tertiaryItemImageKey, result.Items, false);
                }
                else if (e.UserState is Dictionary<string, Bitmap>)
                {
                    // Each list is created or emptied first, so a repeated icon report does not
                    // add its images on top of the earlier ones.
                    ResetImageList(firstObjectTreeView);
                    ResetImageList(secondObjectTreeView);
                    ResetImageList(thirdObjectTreeView);

                    // The same bitmap goes into all three lists, so one image key resolves
                    // identically in every tree.
                    foreach (KeyValuePair<string, Bitmap> image in (Dictionary<string, Bitmap>)e.UserState)
                    {
                        firstObjectTreeView.ImageList.Images.Add(image.Key, image.Value);
                        secondObjectTreeView.ImageList.Images.Add(image.Key, image.Value);
                        thirdObjectTreeView.ImageList.Images.Add(image.Key, image.Value);
                    }
                }
            }

            /// <summary>
            /// Dispatches on the concrete dictionary type. Any other type adds no group node at
            /// all, and neither does a routine dictionary when acceptRoutines is false.
            /// </summary>
            private static void AddGroupNodes(TreeView treeView, string groupText, string itemImageKey, object items, bool acceptRoutines)
            {
                if (items is Dictionary<string, DbTableEntry>)
                    AddItemNodes(treeView, groupText, itemImageKey, (Dictionary<string, DbTableEntry>)items);
                else if (items is Dictionary<string, DbViewEntry>)
                    AddItemNodes(treeView, groupText, itemImageKey, (Dictionary<string, DbViewEntry>)items);
                else if (items is Dictionary<string, ColumnLinkIndex>)
                    AddItemNodes(treeView, groupText, itemImageKey, (Dictionary<string, ColumnLinkIndex>)items);
                else if (acceptRoutines && items is Dictionary<string, DbRoutineEntry>)
                    AddItemNodes(treeView, groupText, itemImageKey, (Dictionary<string, DbRoutineEntry>)items);
            }

            private static void AddItemNodes<TValue>(TreeView treeView, string groupText, string itemImageKey, Dictionary<string, TValue> items)
            {
                // The group's key, text and both image keys are all groupText, so a group's icon
                // is looked up by its display text.
                TreeNode groupNode = treeView.Nodes.Add(groupText, groupText, groupText, groupText);
                foreach (KeyValuePair<string, TValue> item in items)
                {
                    // An item's key and text both come from the dictionary key. An empty
                    // dictionary still leaves an empty group node.
                    TreeNode itemNode = groupNode.Nodes.Add(item.Key, item.Key, itemImageKey, itemImageKey);
                    // Storing the entry in Tag lets the selected node's object be read back
                    // without another lookup.
                    itemNode.Tag = item.Value;
                }
            }

            private static void ResetImageList(TreeView treeView)
            {
                // The first call creates a 32-bit list; every later call only clears the existing
                // one.
                if (treeView.ImageList == null)
                {
                    treeView.ImageList = new ImageList();
                    treeView.ImageList.ColorDepth = ColorDepth.Depth32Bit;
                }
                else
                {
                    treeView.ImageList.Images.Clear();
                }
            }
        }
    }
}
