/*
 * Lets a visual designer generate code that recreates objects of a type it does not reference at
 * compile time. ReflectionUtil finds an object's public GetShouldSerialize and GetDescriptiveProps
 * methods by name and calls them. ObjectInstanceConverter uses the property names from
 * GetDescriptiveProps to build an InstanceDescriptor that names a constructor and its arguments.
 * ObjectInstanceSerializer asks the object's type converter for that descriptor, then emits a
 * local variable declaration holding the creation expression and an assignment of that local to
 * the expression being serialized. When an object declines serialization or no usable descriptor
 * results, the base CodeDomSerializer handles it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.CodeDom;
using System.Security.Permissions;

namespace nsoftware.InPay {
#region Reflection Utility class
internal class ReflectionUtil {
/// <summary>
/// Returns false when obj is null or its type has no public method of that name, so such objects
/// fall through to default serialization.
/// </summary>
public static bool GetShouldSerialize(Object obj) {
if (obj == null) return false;

// without reference to the product assembly, find class implementing GetShouldSerialize 
Type type = obj.GetType();
MethodInfo mi = type.GetMethod("GetShouldSerialize");
if (mi == null) return false;

// call explicitly if found
return (bool) mi.Invoke(obj,null);
}

/// <summary>
/// Returns null in the same cases, which makes ConvertTo skip building a descriptor and defer to
/// the base converter.
/// </summary>
public static string[] GetDescriptiveProps(Object obj) {
if (obj == null) return null;

// without reference to the product assembly, find class implementing GetDescriptiveProps
Type type = obj.GetType();
MethodInfo mi = type.GetMethod("GetDescriptiveProps");
if (mi == null) return null;

// call explicitly if found
return (string[]) mi.Invoke(obj,null);
}
}
#endregion

#region ObjectInstance Type Converter class
[HostProtectionAttribute(SecurityAction.LinkDemand, SharedState=true)]
public class ObjectInstanceConverter : ExpandableObjectConverter {

public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
if (destinationType == typeof(InstanceDescriptor))
return true;
return base.CanConvertTo(context, destinationType);
}

public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
object value, Type destinationType) {
      if (destinationType == typeof(string) && value == null) {
        return "(none)";
      }
      else if (destinationType == typeof(InstanceDescriptor)) {
        string[] descProps = ReflectionUtil.GetDescriptiveProps(value);
        if (descProps != null) {
          object[] propVals = new object[descProps.Length];
          Type[] propTypes = null;
          // An empty name list yields a zero-length type array, which selects the parameterless
          // constructor.
          if (descProps.Length == 0) {
            propTypes = new Type[0];
          } else {
            propTypes = new Type[descProps.Length];
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value);
            // Constructor parameter types come from the runtime types of the current property
            // values, in the order given; e.g. names {"A","B"} holding 5 and "x" look up a
            // constructor taking (int, string).
            for (int i = 0;i < descProps.Length;i++) {
              propVals[i] = props[descProps[i]].GetValue(value);
              propTypes[i] = propVals[i].GetType();
              // Only the lookup type changes here; the argument stored in propVals stays the byte
              // array.
              if (propTypes[i] == typeof(byte[])) {  // special case for encoded objects
                propTypes[i] = typeof(string);
              }
            }
          }
          ConstructorInfo ctor = value.GetType().GetConstructor(propTypes);
          InstanceDescriptor id = new InstanceDescriptor(ctor, propVals, true);
          return id;
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
}
}
#endregion

#region ObjectInstance Code Serializer class
public class ObjectInstanceSerializer : CodeDomSerializer {
        public override object Serialize(IDesignerSerializationManager manager, object value) {
          CodeStatementCollection list = new CodeStatementCollection();
          if (value == null) {
            return list;  // do nothing
          }

          // Check to see if the object's ShouldSerialize method says it
          // should be serialized at all.
          
          bool shouldSer = ReflectionUtil.GetShouldSerialize(value);
          if (shouldSer) {
          TypeConverter conv = TypeDescriptor.GetConverter(value);
          if (conv.CanConvertTo(typeof(InstanceDescriptor))) {
            InstanceDescriptor id =
                conv.ConvertTo(value, typeof(InstanceDescriptor)) as InstanceDescriptor;
            if (id != null && id.MemberInfo != null) {
              ExpressionContext ec = manager.Context[typeof(ExpressionContext)] as ExpressionContext;
              // The pushed context copies the current one but clears its preset value, and it is
              // popped right after the creation expression is built so later steps see the
              // original context.
              manager.Context.Push(new ExpressionContext(ec.Expression,
                                                         ec.ExpressionType,
                                                         ec.Owner,
                                                         null // Temporary context for the serializing the CodeTypeCreateExpression only
                                                         ));
              bool isComplete;
              CodeExpression exp = SerializeCreationExpression(manager, value, out isComplete);
              manager.Context.Pop();

              string name = manager.GetName(value);
              if (name == null) {
                name = GetUniqueName(manager, value);
              }

              // dim newControl as Type = new Type(args)
              CodeStatement declareStmt = new CodeVariableDeclarationStatement(value.GetType(), name, exp);
              
              CodeExpression var = new CodeVariableReferenceExpression(name);
              // store that local variable in the control field like this:
              // this.field = newControl;
              CodeStatement assignStmt = new CodeAssignStatement(ec.Expression, var);

              list.Add(declareStmt);
              list.Add(assignStmt);
              
              return list;
            }
          }
          }
          return base.Serialize(manager, value);
        }
      }
#endregion
}
