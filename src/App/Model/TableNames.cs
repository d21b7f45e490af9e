// 只用来取表名（nameof）的表

/// <summary>
/// Cart表：车辆改装
/// </summary>
public static class Cart
{
}

/// <summary>
/// Shop表：商品（Object_ID、价格、交易基础值）
/// </summary>
public static class Shop
{
}

/// <summary>
/// Base表：基础数值（键为数值名，列Value）
/// </summary>
public static class Base
{
}

/// <summary>
/// AreaType表：地区类型（各物资的产出范围）
/// </summary>
public static class AreaType
{
}
