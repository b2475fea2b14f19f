/*
 * Turns progress reports from a background schema refresh into grouped nodes and icons in three
 * object trees. The progress handler branches on the type of the reported state. A string is shown
 * as an info message. A refresh-arguments object is routed by its group key to the matching trees.
 * A bitmap dictionary rebuilds the image lists of all three trees. AddObjectGroup chooses the
 * typed dictionary and passes it to the generic AddObjectNodes, which adds one group node with a
 * child per entry, using image keys that name entries in those image lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Microsoft.Data.ConnectionUI;
using Microsoft.Data.ConnectionUI.Dialog;
using EnvDTE;
using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.DbProviders;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor.Controls.Wizards
{
	internal partial class SyntaxScriptDbProviderWizardPage
	{
		private partial class SchemaLoadStep : IWizardStep
		{
			private void SqlObjectExplorerRefreshWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
			{
				if (e.UserState is string)
				{
					ShowInfoMessage((string)e.UserState);
				}
				else if (e.UserState is SqlObjectExplorerRefreshArguments)
				{
					SqlObjectExplorerRefreshArguments args = (SqlObjectExplorerRefreshArguments)e.UserState;

					// Each tree's key chain is tested separately, so one report can fill a group
					// in more than one tree, while within a tree only the first matching key is
					// used.
					if (dbFirstGroupKey.Equals(args.GroupKey))
					{
						// Only first groups pass true, so a schema dictionary is shown just in the
						// first group of a tree.
						AddObjectGroup(dbObjectsTree.Nodes, firstGroupName, firstGroupImageKey, args.Objects, true);
					}
					else if (dbSecondGroupKey.Equals(args.GroupKey))
					{
						AddObjectGroup(dbObjectsTree.Nodes, secondGroupName, secondGroupImageKey, args.Objects, false);
					}
					else if (dbThirdGroupKey.Equals(args.GroupKey))
					{
						AddObjectGroup(dbObjectsTree.Nodes, thirdGroupName, thirdGroupImageKey, args.Objects, false);
					}

					if (updateFirstGroupKey.Equals(args.GroupKey))
					{
						AddObjectGroup(updateObjectsTree.Nodes, firstGroupName, firstGroupImageKey, args.Objects, true);
					}
					else if (updateSecondGroupKey.Equals(args.GroupKey))
					{
						AddObjectGroup(updateObjectsTree.Nodes, secondGroupName, secondGroupImageKey, args.Objects, false);
					}
					else if (updateThirdGroupKey.Equals(args.GroupKey))
					{
						AddObjectGroup(updateObjectsTree.Nodes, thirdGroupName, thirdGroupImageKey, args.Objects, false);
					}

					if (scriptFirstGroupKey.Equals(args.GroupKey))
					{
						AddObjectGroup(scriptObjectsTree.Nodes, firstGroupName, firstGroupImageKey, args.Objects, true);
					}
					else if (scriptSecondGroupKey.Equals(args.GroupKey))
					{
						AddObjectGroup(scriptObjectsTree.Nodes, secondGroupName, secondGroupImageKey, args.Objects, false);
					}
					else if (scriptThirdGroupKey.Equals(args.GroupKey))
					{
						AddObjectGroup(scriptObjectsTree.Nodes, thirdGroupName, thirdGroupImageKey, args.Objects, false);
					}
				}
				else if (e.UserState is Dictionary<string, Bitmap>)
				{
					// On the first bitmap report each tree gets a new 32-bit image list; later
					// reports clear it so the icons are replaced rather than appended.
					if (dbObjectsTree.ImageList == null)
					{
						dbObjectsTree.ImageList = new ImageList();
						dbObjectsTree.ImageList.ColorDepth = ColorDepth.Depth32Bit;
					}
					else
					{
						dbObjectsTree.ImageList.Images.Clear();
					}

					if (updateObjectsTree.ImageList == null)
					{
						updateObjectsTree.ImageList = new ImageList();
						updateObjectsTree.ImageList.ColorDepth = ColorDepth.Depth32Bit;
					}
					else
					{
						updateObjectsTree.ImageList.Images.Clear();
					}

					if (scriptObjectsTree.ImageList == null)
					{
						scriptObjectsTree.ImageList = new ImageList();
						scriptObjectsTree.ImageList.ColorDepth = ColorDepth.Depth32Bit;
					}
					else
					{
						scriptObjectsTree.ImageList.Images.Clear();
					}

					// The same key and bitmap go into all three lists, so an image key given to
					// AddObjectNodes resolves in whichever tree holds the node.
					foreach (KeyValuePair<string, Bitmap> kv in (Dictionary<string, Bitmap>)e.UserState)
					{
						dbObjectsTree.ImageList.Images.Add(kv.Key, kv.Value);
						updateObjectsTree.ImageList.Images.Add(kv.Key, kv.Value);
						scriptObjectsTree.ImageList.Images.Add(kv.Key, kv.Value);
					}
				}
			}

			private static void AddObjectGroup(TreeNodeCollection nodes, string groupName, string imageKey, object objects, bool allowSchemas)
			{
				// Any other type, or a schema dictionary when allowSchemas is false, adds nothing,
				// not even an empty group node.
				if (objects is Dictionary<string, ObjectSource>)
				{
					AddObjectNodes(nodes, groupName, imageKey, (Dictionary<string, ObjectSource>)objects);
				}
				else if (objects is Dictionary<string, ColumnSource>)
				{
					AddObjectNodes(nodes, groupName, imageKey, (Dictionary<string, ColumnSource>)objects);
				}
				else if (objects is Dictionary<string, QualifiedSource>)
				{
					AddObjectNodes(nodes, groupName, imageKey, (Dictionary<string, QualifiedSource>)objects);
				}
				else if (allowSchemas && objects is Dictionary<string, SchemaSource>)
				{
					AddObjectNodes(nodes, groupName, imageKey, (Dictionary<string, SchemaSource>)objects);
				}
			}

			private static void AddObjectNodes<T>(TreeNodeCollection nodes, string groupName, string imageKey, Dictionary<string, T> objects)
			{
				// The group name is used as key, text and both image keys, and each call adds a
				// fresh group node, so two reports for the same key give two groups.
				TreeNode groupNode = nodes.Add(groupName, groupName, groupName, groupName);
				foreach (KeyValuePair<string, T> t in objects)
				{
					TreeNode objectNode = groupNode.Nodes.Add(t.Key, t.Key, imageKey, imageKey);
					// The node's Tag keeps the source object stored under that key.
					objectNode.Tag = t.Value;
				}
			}
		}
	}
}
