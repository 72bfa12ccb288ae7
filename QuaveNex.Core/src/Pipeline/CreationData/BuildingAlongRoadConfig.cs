using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Factories.Models;
using System.Collections.Generic;
using System.Numerics;

namespace QuaveNex.Core.Pipeline.CreationData;


// 用于自动拟形的参数对象 (UI 生成的条件)
// 这是对定义的“施工蓝图”
/// <summary>
/// 空间拟合关系的配置类
/// 自动生成用
/// 
/// </summary>
/// <param name="Definitions">定义</param>
/// <param name="TargetMode">目标模式</param>
/// <param name="TargetGFA">目标GFA</param>
/// <param name="TargetFAR">目标FAR</param>
/// <param name="Setback">后退距离</param>
public record BuildingAlongRoadConfig(
    List<BuildingDefinition> Definitions, // 要放置的建筑定义列表
    BuildingTargetMode TargetMode,        // 用户选择：达到GFA 还是 达到FAR？
    double? TargetGFA,                    // 用户的 GFA 指标
    double? TargetFAR,                    // 用户的 FAR 指标
    double Setback                        // 道路后退距离
);

#region 建筑生成数据拟形数据

/// <summary>
/// Shared settings for the bar and perimeter block records, which forward their matching parameters
/// here. Record value equality and with-copies therefore compare and carry both the base and
/// derived fields. Both targets are nullable, so a missing GFA or FAR stays null rather than
/// becoming zero.
/// </summary>
public record AutoBuildingData(BuildingTargetMode TargetMode,        // 用户选择：达到GFA 还是 达到FAR？
    double? TargetGFA,                    // 用户的 GFA 指标
    double? TargetFAR,                    // 用户的 FAR 指标
    double Setback,
    double MaxHeight,
    double FloorHeight);

// 长方形拟形数据
public record AutoRectangleBuildingData(double BuildingWidth, BuildingTargetMode TargetMode,        // 用户选择：达到GFA 还是 达到FAR？
    double? TargetGFA,                    // 用户的 GFA 指标
    double? TargetFAR,                    // 用户的 FAR 指标
    double Setback,
    double MaxHeight,
    double MaxLength,
    double MinLength,
    double FloorHeight) : AutoBuildingData(TargetMode, TargetGFA, TargetFAR, Setback, MaxHeight, FloorHeight)
{
}

// 周边开口长方形 拟定数据
public record AutoPeripheralBuildingData(double BuildingWidth, double MinFloorPlateDepth, BuildingTargetMode TargetMode,        // 用户选择：达到GFA 还是 达到FAR？
    double? TargetGFA,                    // 用户的 GFA 指标
    double? TargetFAR,                    // 用户的 FAR 指标
    double Setback,
    double MaxHeight,
    double MaxLength,
    double MinLength,
    double FloorHeight) : AutoBuildingData(TargetMode, TargetGFA, TargetFAR, Setback, MaxHeight, FloorHeight)
{
    
}

// L形 托定数据
public record AutoLShapedBuildingData()
{
    /// <summary>
    /// This record takes no parameters, so these init-only properties are set by an object
    /// initializer.
    /// </summary>
    public double ArmRatio { get; init; }           // 街仓形状控制比例
    public double FloorPlateDepth { get; init; } // 设计深度
}

// 0型 托定数据
public record AutoOShapedBuildingData()
{
    /// <summary>
    /// Same as the L-shaped settings: init-only with no parameters, so callers supply these values
    /// through an object initializer.
    /// </summary>
    public double MaxXYRatio { get; init; }         // 港仓形状控制比例
    public double FloorPlateDepth { get; init; } // 设计深度
    public double CourtyardDepth { get; init; }     // 庭院的深度
}



#endregion
