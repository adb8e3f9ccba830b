/*
 * Maps by reflection. MapTo creates the target with its parameterless constructor, and Copy walks
 * the target's settable properties, looking each name up among the source's readable ones.
 * MapToList applies MapTo to each element. Properties keeps one property per name, so hidden
 * members do not collide in the name lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// 模型与 DTO 之间的映射：按名称复制公共属性（源可读，目标可写，类型可赋值；可空与非可空之间空值不复制）。
    /// 浅复制，引用类型的属性共用同一对象。
    /// </summary>
    public static class AutoMapperHelper
    {
        public static T MapTo<T>(this object source) where T : new()
        {
            if (source == null)
            {
                // A null source gives default(T), which is null for classes, not an empty object.
                return default(T);
            }
            var target = new T();
            Copy(source, target);
            return target;
        }

        public static TTarget MapTo<TSource, TTarget>(this TSource source) where TTarget : new()
        {
            return MapTo<TTarget>((object)source);
        }

        public static List<T> MapToList<T>(IEnumerable source) where T : new()
        {
            // A null source gives an empty list, and null elements become default(T) entries.
            return source == null ? new List<T>() : source.Cast<object>().Select(a => a.MapTo<T>()).ToList();
        }

        private static void Copy(object source, object target)
        {
            var sourceProperties = Properties(source.GetType()).Where(p => p.GetGetMethod() != null).ToDictionary(p => p.Name);
            foreach (var property in Properties(target.GetType()).Where(p => p.GetSetMethod() != null))
            {
                if (!sourceProperties.TryGetValue(property.Name, out var sourceProperty))
                {
                    continue;
                }
                var targetType = property.PropertyType;
                var sourceType = sourceProperty.PropertyType;
                // Types match when the target is assignable from the source or both share an
                // underlying type, for example int to int? and int? to int.
                if (targetType.IsAssignableFrom(sourceType) ||
                    (Nullable.GetUnderlyingType(targetType) ?? targetType) == (Nullable.GetUnderlyingType(sourceType) ?? sourceType))
                {
                    var value = sourceProperty.GetValue(source);
                    // Null is skipped only for a non-nullable value-type target. For example, an
                    // int? null copied into an int leaves the target's constructed value.
                    if (value != null || !targetType.IsValueType || Nullable.GetUnderlyingType(targetType) != null)
                    {
                        property.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>
        /// 公共实例属性，同名(子类用 new 覆盖)时取最外层的那个
        /// </summary>
        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First());
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (var t = type; t != null; t = t.BaseType)
            {
                depth++;
            }
            return depth;
        }
    }
}
