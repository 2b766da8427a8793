/*
 * Maps a reference-type property to one text column using System.Text.Json with default options,
 * and a null column reads back as null. The value comparer works on serialized JSON, so EF Core
 * change tracking notices edits made inside the object and not only when the reference is
 * replaced.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Slagerij.Core.Data.Extensions
{
    public static class PropertyBuilderExtensions
    {
        // Stores a property (e.g. a Dictionary) as JSON text in one column.
        public static PropertyBuilder<T> HasJsonConversion<T>(this PropertyBuilder<T> propertyBuilder) where T : class
        {
            // The snapshot is a deep copy made by a JSON round trip, so later edits to the tracked
            // object do not also change its snapshot.
            propertyBuilder.HasConversion(
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null),
                v => v == null ? null : JsonSerializer.Deserialize<T>(v, (JsonSerializerOptions)null),
                new ValueComparer<T>(
                    (a, b) => JsonSerializer.Serialize(a, (JsonSerializerOptions)null) == JsonSerializer.Serialize(b, (JsonSerializerOptions)null),
                    v => v == null ? 0 : JsonSerializer.Serialize(v, (JsonSerializerOptions)null).GetHashCode(),
                    v => v == null ? null : JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(v, (JsonSerializerOptions)null), (JsonSerializerOptions)null)));
            return propertyBuilder;
        }
    }
}
