// Stands in for Dommel's predicate translation (package not served): turns a predicate on an entity into a
// parameterised SQL WHERE clause. Handles ==, !=, <, >, <=, >=, &&, ||, !, bool properties, comparisons with null
// (IS NULL / IS NOT NULL, either side), Nullable HasValue/Value, and any sub-expression that does not use the entity
// (captured variables, constants, members of them), which is evaluated and passed as a parameter.
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Dapper;

namespace Dommel;

internal sealed class SqlExpression
{
    private readonly EntityMap _map;
    private readonly ParameterExpression _entity;
    private readonly DynamicParameters _parameters = new();
    private int _parameterIndex;

    private SqlExpression(EntityMap map, ParameterExpression entity)
    {
        _map = map;
        _entity = entity;
    }

    public static (string Where, DynamicParameters Parameters) Translate<T>(Expression<Func<T, bool>> predicate)
    {
        var translator = new SqlExpression(EntityMap.For(typeof(T)), predicate.Parameters[0]);
        var sql = new StringBuilder();
        translator.AppendCondition(sql, predicate.Body);
        return (sql.ToString(), translator._parameters);
    }

    /// <summary>Appends an expression used as a condition (a bool column becomes column = TRUE).</summary>
    private void AppendCondition(StringBuilder sql, Expression expression)
    {
        expression = StripConvert(expression);
        switch (expression)
        {
            case BinaryExpression { NodeType: ExpressionType.AndAlso or ExpressionType.OrElse } logical:
                sql.Append('(');
                AppendCondition(sql, logical.Left);
                sql.Append(logical.NodeType == ExpressionType.AndAlso ? " AND " : " OR ");
                AppendCondition(sql, logical.Right);
                sql.Append(')');
                return;
            case BinaryExpression comparison when IsComparison(comparison.NodeType):
                AppendComparison(sql, comparison);
                return;
            case UnaryExpression { NodeType: ExpressionType.Not } not:
                sql.Append("NOT (");
                AppendCondition(sql, not.Operand);
                sql.Append(')');
                return;
            case MemberExpression { Member.Name: "HasValue" } hasValue
                when hasValue.Expression != null && Nullable.GetUnderlyingType(hasValue.Expression.Type) != null
                                                 && UsesEntity(hasValue.Expression):
                AppendOperand(sql, hasValue.Expression);
                sql.Append(" IS NOT NULL");
                return;
        }

        if (UsesEntity(expression))
        {
            // A bool column (or bool-valued expression on the entity) used on its own.
            AppendOperand(sql, expression);
            sql.Append(" = ");
            AppendParameter(sql, true);
            return;
        }

        // A condition that does not depend on the entity: evaluate it now.
        sql.Append(true.Equals(Evaluate(expression)) ? "1 = 1" : "1 = 0");
    }

    private void AppendComparison(StringBuilder sql, BinaryExpression comparison)
    {
        var left = StripConvert(comparison.Left);
        var right = StripConvert(comparison.Right);

        if (comparison.NodeType is ExpressionType.Equal or ExpressionType.NotEqual)
        {
            var nullCheck = IsNullValue(right) ? left : IsNullValue(left) ? right : null;
            if (nullCheck != null)
            {
                AppendOperand(sql, nullCheck);
                sql.Append(comparison.NodeType == ExpressionType.Equal ? " IS NULL" : " IS NOT NULL");
                return;
            }
        }

        sql.Append('(');
        AppendOperand(sql, left);
        sql.Append(comparison.NodeType switch
        {
            ExpressionType.Equal => " = ",
            ExpressionType.NotEqual => " <> ",
            ExpressionType.LessThan => " < ",
            ExpressionType.LessThanOrEqual => " <= ",
            ExpressionType.GreaterThan => " > ",
            _ => " >= "
        });
        AppendOperand(sql, right);
        sql.Append(')');
    }

    /// <summary>Appends a value: a column of the entity, or a parameter holding an evaluated value.</summary>
    private void AppendOperand(StringBuilder sql, Expression expression)
    {
        expression = StripConvert(expression);

        if (expression is MemberExpression { Member.Name: "Value" } nullableValue && nullableValue.Expression != null
            && Nullable.GetUnderlyingType(nullableValue.Expression.Type) != null && UsesEntity(nullableValue.Expression))
        {
            AppendOperand(sql, nullableValue.Expression);
            return;
        }

        if (expression is MemberExpression member && member.Expression == _entity)
        {
            var column = _map.ColumnOf(member.Member)
                         ?? throw new NotSupportedException(
                             $"Property '{member.Member.Name}' of '{_entity.Type.Name}' is no column and cannot be queried.");
            sql.Append(EntityMap.Quote(column.Name));
            return;
        }

        if (!UsesEntity(expression))
        {
            AppendParameter(sql, Evaluate(expression));
            return;
        }

        // Method calls on a column, such as a string's Contains, StartsWith or EndsWith, end at
        // this throw in this stub. Dommel translates those calls to LIKE instead.
        throw new NotSupportedException($"The expression '{expression}' cannot be translated to SQL.");
    }

    private void AppendParameter(StringBuilder sql, object? value)
    {
        var name = "p" + _parameterIndex++;
        _parameters.Add(name, value);
        sql.Append('@').Append(name);
    }

    private bool IsNullValue(Expression expression) =>
        !UsesEntity(expression) && Evaluate(expression) is null;

    private bool UsesEntity(Expression expression)
    {
        var finder = new ParameterFinder(_entity);
        finder.Visit(expression);
        return finder.Found;
    }

    private static bool IsComparison(ExpressionType type) => type is ExpressionType.Equal or ExpressionType.NotEqual
        or ExpressionType.LessThan or ExpressionType.LessThanOrEqual
        or ExpressionType.GreaterThan or ExpressionType.GreaterThanOrEqual;

    /// <summary>Drops conversions the compiler adds (int to int?, enum to int, boxing) so the column is seen.</summary>
    private static Expression StripConvert(Expression expression)
    {
        while (expression is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } convert)
        {
            expression = convert.Operand;
        }

        return expression;
    }

    private static object? Evaluate(Expression expression)
    {
        switch (expression)
        {
            case ConstantExpression constant:
                return constant.Value;
            case MemberExpression member:
                var target = member.Expression == null ? null : Evaluate(member.Expression);
                return member.Member switch
                {
                    FieldInfo field => field.GetValue(target),
                    PropertyInfo property => property.GetValue(target),
                    _ => Expression.Lambda(expression).Compile().DynamicInvoke()
                };
            default:
                return Expression.Lambda(Expression.Convert(expression, typeof(object))).Compile().DynamicInvoke();
        }
    }

    private sealed class ParameterFinder(ParameterExpression parameter) : ExpressionVisitor
    {
        public bool Found { get; private set; }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            if (node == parameter) Found = true;
            return node;
        }
    }
}
