// Stands in for Dommel (package not served): the CRUD extension methods Minoza.Scale.Shared calls on IDbConnection, building SQL for
// MySQL/MariaDB (backtick-quoted names, LAST_INSERT_ID()) and running it through Dapper. A closed connection is
// opened for the call and closed again, as Dapper does.
using System.Data;
using System.Linq.Expressions;
using System.Text;
using Dapper;

namespace Dommel;

public static class DommelMapper
{
    /// <summary>The entity whose key equals <paramref name="id"/>, or null when there is none.</summary>
    public static Task<TEntity?> GetAsync<TEntity>(this IDbConnection connection, object id) where TEntity : class
    {
        var map = EntityMap.For(typeof(TEntity));
        var sql = $"SELECT * FROM {EntityMap.Quote(map.TableName)} WHERE {EntityMap.Quote(map.Key.Name)} = @Id LIMIT 1";
        var parameters = new DynamicParameters();
        parameters.Add("Id", id);
        return connection.QueryFirstOrDefaultAsync<TEntity?>(sql, parameters);
    }

    public static Task<IEnumerable<TEntity>> GetAllAsync<TEntity>(this IDbConnection connection) where TEntity : class
    {
        var map = EntityMap.For(typeof(TEntity));
        return connection.QueryAsync<TEntity>($"SELECT * FROM {EntityMap.Quote(map.TableName)}");
    }

    public static Task<IEnumerable<TEntity>> SelectAsync<TEntity>(this IDbConnection connection,
        Expression<Func<TEntity, bool>> predicate) where TEntity : class
    {
        var (sql, parameters) = BuildSelect(predicate);
        return connection.QueryAsync<TEntity>(sql, parameters);
    }

    /// <summary>The first entity matching <paramref name="predicate"/>, or null.</summary>
    public static Task<TEntity?> FirstOrDefaultAsync<TEntity>(this IDbConnection connection,
        Expression<Func<TEntity, bool>> predicate) where TEntity : class
    {
        var (sql, parameters) = BuildSelect(predicate);
        return connection.QueryFirstOrDefaultAsync<TEntity?>(sql + " LIMIT 1", parameters);
    }

    /// <summary>Inserts <paramref name="entity"/> and returns its key: the generated id, or the key it carried.</summary>
    public static async Task<object> InsertAsync<TEntity>(this IDbConnection connection, TEntity entity)
        where TEntity : class
    {
        var map = EntityMap.For(typeof(TEntity));
        var columns = map.InsertColumns.ToArray();
        var parameters = new DynamicParameters();
        foreach (var column in columns) parameters.Add(column.Name, column.GetValue(entity));

        var sql = new StringBuilder()
            .Append("INSERT INTO ").Append(EntityMap.Quote(map.TableName))
            .Append(" (").Append(string.Join(", ", columns.Select(c => EntityMap.Quote(c.Name))))
            .Append(") VALUES (").Append(string.Join(", ", columns.Select(c => "@" + c.Name))).Append(')')
            .ToString();

        if (!map.KeyIsGenerated)
        {
            await connection.ExecuteAsync(sql, parameters);
            return map.Key.GetValue(entity)!;
        }

        var id = await connection.ExecuteScalarAsync<object>(sql + "; SELECT " + LastInsertId(connection), parameters);
        return id!;
    }

    /// <summary>Writes every column of <paramref name="entity"/> to its row; true when a row was found.</summary>
    public static async Task<bool> UpdateAsync<TEntity>(this IDbConnection connection, TEntity entity)
        where TEntity : class
    {
        var map = EntityMap.For(typeof(TEntity));
        var columns = map.UpdateColumns.ToArray();
        var parameters = new DynamicParameters();
        foreach (var column in columns) parameters.Add(column.Name, column.GetValue(entity));
        parameters.Add(map.Key.Name, map.Key.GetValue(entity));

        var sql = $"UPDATE {EntityMap.Quote(map.TableName)} SET "
                  + string.Join(", ", columns.Select(c => $"{EntityMap.Quote(c.Name)} = @{c.Name}"))
                  + $" WHERE {EntityMap.Quote(map.Key.Name)} = @{map.Key.Name}";
        return await connection.ExecuteAsync(sql, parameters) > 0;
    }

    /// <summary>Deletes every entity matching <paramref name="predicate"/>; the number of rows deleted.</summary>
    public static Task<int> DeleteMultipleAsync<TEntity>(this IDbConnection connection,
        Expression<Func<TEntity, bool>> predicate) where TEntity : class
    {
        var map = EntityMap.For(typeof(TEntity));
        var (where, parameters) = SqlExpression.Translate(predicate);
        return connection.ExecuteAsync($"DELETE FROM {EntityMap.Quote(map.TableName)} WHERE {where}", parameters);
    }

    private static (string Sql, DynamicParameters Parameters) BuildSelect<TEntity>(
        Expression<Func<TEntity, bool>> predicate)
    {
        var map = EntityMap.For(typeof(TEntity));
        var (where, parameters) = SqlExpression.Translate(predicate);
        return ($"SELECT * FROM {EntityMap.Quote(map.TableName)} WHERE {where}", parameters);
    }

    // The SQL is written for MySQL/MariaDB, the database Minoza.Scale.Shared uses; SQLite (which also takes backticks) names the
    // last generated id differently.
    private static string LastInsertId(IDbConnection connection) =>
        connection.GetType().Name.Contains("Sqlite", StringComparison.OrdinalIgnoreCase)
            ? "last_insert_rowid()"
            : "LAST_INSERT_ID()";
}
