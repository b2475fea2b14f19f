using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Telremex.Data.VSPEditor.Controls
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resources
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;
		internal Resources()
		{
		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager("Telremex.Data.VSPEditor.Controls.Resources", typeof(Resources).Assembly);
					resourceMan = resourceManager;
				}
				return resourceMan;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}
		internal static string AddNewRowCellError
		{
			get
			{
				return ResourceManager.GetString("AddNewRowCellError", resourceCulture);
			}
		}
		internal static Bitmap Class_Ref_Left
		{
			get
			{
				object @object = ResourceManager.GetObject("Class_Ref_Left", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Class_Ref_Right
		{
			get
			{
				object @object = ResourceManager.GetObject("Class_Ref_Right", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Close_Eye_16
		{
			get
			{
				object @object = ResourceManager.GetObject("Close_Eye_16", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Col_Infinity_Left
		{
			get
			{
				object @object = ResourceManager.GetObject("Col_Infinity_Left", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Col_Infinity_Right
		{
			get
			{
				object @object = ResourceManager.GetObject("Col_Infinity_Right", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Col_Key_Left
		{
			get
			{
				object @object = ResourceManager.GetObject("Col_Key_Left", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Col_Key_Right
		{
			get
			{
				object @object = ResourceManager.GetObject("Col_Key_Right", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Collapse_Sign_Close
		{
			get
			{
				object @object = ResourceManager.GetObject("Collapse_Sign_Close", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Collapse_Sign_Close_11
		{
			get
			{
				object @object = ResourceManager.GetObject("Collapse_Sign_Close_11", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Collapse_Sign_Open
		{
			get
			{
				object @object = ResourceManager.GetObject("Collapse_Sign_Open", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Collapse_Sign_Open_11
		{
			get
			{
				object @object = ResourceManager.GetObject("Collapse_Sign_Open_11", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Column_Object_16
		{
			get
			{
				object @object = ResourceManager.GetObject("Column_Object_16", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Column_Table_16
		{
			get
			{
				object @object = ResourceManager.GetObject("Column_Table_16", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Data_Folder_Open
		{
			get
			{
				object @object = ResourceManager.GetObject("Data_Folder_Open", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Nav_Property_Left
		{
			get
			{
				object @object = ResourceManager.GetObject("Nav_Property_Left", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Nav_Property_Right
		{
			get
			{
				object @object = ResourceManager.GetObject("Nav_Property_Right", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Open_Eye_16
		{
			get
			{
				object @object = ResourceManager.GetObject("Open_Eye_16", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Parameter_In_16
		{
			get
			{
				object @object = ResourceManager.GetObject("Parameter_In_16", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap Rel_Column_Table_16
		{
			get
			{
				object @object = ResourceManager.GetObject("Rel_Column_Table_16", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeColumn
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeColumn", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeDatabase
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeDatabase", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeDatabases
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeDatabases", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeDataFolder
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeDataFolder", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeNavigation
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeNavigation", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeParameter
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeParameter", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeParameterOut
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeParameterOut", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeProcedure
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeProcedure", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeRelation
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeRelation", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeScalarFunction
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeScalarFunction", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeTable
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeTable", resourceCulture);
				return (Bitmap)@object;
			}
		}
		internal static Bitmap TNodeTableFunction
		{
			get
			{
				object @object = ResourceManager.GetObject("TNodeTableFunction", resourceCulture);
				return (Bitmap)@object;
			}
		}
	}
}
