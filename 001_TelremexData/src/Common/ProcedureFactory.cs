/*
 * Decides whether a type, or an object's runtime type, counts as a stored procedure by looking for
 * a ProcedureAttribute declared on the type itself. The public overloads only answer yes or no,
 * and IsSupported simply forwards to them. The internal overloads run the same search but also
 * return the matching attribute, so callers can read its settings. A null type or object is
 * treated as invalid rather than raising an error.
 */
using System;

namespace Telremex.Data.Common
{
	/// <summary>
	/// 存储过程类型工厂。
	/// </summary>
	public class ProcedureFactory : DataEntityFactoryBase
	{
		/// <summary>
		/// 判断指定存储过程类型是否有效。
		/// </summary>
		/// <param name="procType">存储过程类型。</param>
		/// <returns>如果存储过程类型有效，返回 true；否则，返回 false。</returns>
		public virtual bool IsValidType(System.Type procType)
		{
			// The result starts as false, so a null type falls through and is reported as invalid.
			bool result = false;
			if (null != procType)
			{
				// Passing false for inherit means only attributes declared directly on procType
				// count, not those on its base classes.
				object[] attributes = procType.GetCustomAttributes(typeof(ProcedureAttribute), false);
				if (null != attributes && attributes.Length > 0)
				{
					result = true;
				}
				else
				{
					// As a second pass, every attribute declared on the type is read and tested
					// with "is ProcedureAttribute", and the first match ends the loop.
					attributes = procType.GetCustomAttributes(false);
					foreach (object attr in attributes)
					{
						if (attr is ProcedureAttribute)
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 判断指定存储过程是否有效。
		/// </summary>
		/// <param name="procedure">存储过程。</param>
		/// <returns>如果存储过程有效，返回 true；否则，返回 false。</returns>
		public virtual bool IsValidType(object procedure)
		{
			bool result = false;
			if (null != procedure)
			{
				// The instance is judged by its runtime type, so a subclass object is valid only
				// if the subclass itself carries the attribute.
				result = IsValidType(procedure.GetType());
			}
			return result;
		}

		/// <summary>
		/// 判断指定存储过程类型是否支持。
		/// </summary>
		/// <param name="procType">存储过程类型。</param>
		/// <returns>如果存储过程类型支持，返回 true；否则，返回 false。</returns>
		public virtual bool IsSupported(System.Type procType)
		{
			// Being supported is currently the same test as being valid.
			return IsValidType(procType);
		}
		
		/// <summary>
		/// 判断指定存储过程是否支持。
		/// </summary>
		/// <param name="procedure">存储过程。</param>
		/// <returns>如果存储过程支持，返回 true；否则，返回 false。</returns>
		public virtual bool IsSupported(object procedure)
		{
			return IsValidType(procedure);
		}
		
		/// <summary>
		/// On a false result the out attribute is left null, so callers must check the return value
		/// before using it.
		/// </summary>
		internal virtual bool IsValidType(System.Type procType, out ProcedureAttribute procedureAttribute)
		{
			bool result = false;
			procedureAttribute = null;
			if (null != procType)
			{
				object[] attributes = procType.GetCustomAttributes(typeof(ProcedureAttribute), false);
				if (null != attributes && attributes.Length > 0)
				{
					// When several ProcedureAttribute instances match, the first one that
					// reflection returns is used.
					procedureAttribute = attributes[0] as ProcedureAttribute;
					result = true;
				}
				else
				{
					attributes = procType.GetCustomAttributes(false);
					foreach (object attr in attributes)
					{
						if (attr is ProcedureAttribute)
						{
							procedureAttribute = attr as ProcedureAttribute;
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		internal virtual bool IsValidType(object procedure, out ProcedureAttribute procedureAttribute)
		{
			bool result = false;
			procedureAttribute = null;
			if (null != procedure)
			{
				result = IsValidType(procedure.GetType(), out procedureAttribute);
			}
			return result;
		}
	}
}
