using System.Text.Json.Serialization;   // 引入json序列化属性支持

namespace Game.Shared;  // 定义共享命名空间

// 实体敌对程度枚举：中立/敌对/被动  
[JsonConverter(typeof(JsonStringEnumConverter<Temper>))]  // 序列化为字符串
public enum Temper {  // 脾性枚举：被动/中立/敌对
    /// <summary>
    /// Passive is 0, so default(Temper) is Passive.
    /// </summary>
    Passive = 0,  // 被动
    Neutral = 1,  // 中立
    Hostile = 2   // 敌对
}

// 物件类型分类枚举  
[JsonConverter(typeof(JsonStringEnumConverter<ItemType>))]  // 序列化为字符串
public enum ItemType {  // 物品类型枚举：原料/食物/工具/武器/护甲/建造
    /// <summary>
    /// Material is 0 and therefore the default ItemType.
    /// </summary>
    Material = 0,  // 原料
    Food = 1,      // 食物
    Tool = 2,      // 工具
    Weapon = 3,    // 武器
    Armor = 4,     // 护甲
    Build = 5      // 建造
}

// 装备槽位枚举  
[JsonConverter(typeof(JsonStringEnumConverter<WearSlot>))]  // 序列化为字符串
public enum WearSlot {  // 穿戴位枚举：无/头/身/腿
    /// <summary>
    /// None is 0, so a default or unset WearSlot means no slot.
    /// </summary>
    None = 0,  // 无
    Head = 1,  // 头部
    Body = 2,  // 身体
    Legs = 3   // 腿部
}

// 节点类型枚举  
public enum NodeKind : byte {  // 节点类型枚举：树/石头/灌木/矿石
    /// <summary>
    /// NodeKind has no string converter, so JSON carries it as a number (Tree is 0). The byte base
    /// caps values at 255.
    /// </summary>
    Tree = 0,   // 树
    Rock = 1,   // 石头
    Bush = 2,   // 灌木
    Ore = 3     // 矿石
}

// 天气类型枚举  
[JsonConverter(typeof(JsonStringEnumConverter<WeatherKind>))]  // 序列化为字符串
public enum WeatherKind {  // 天气枚举：晴/多云/雨/风暴
    /// <summary>
    /// Clear is 0 and therefore the default WeatherKind.
    /// </summary>
    Clear = 0,   // 晴
    Cloudy = 1,  // 多云
    Rain = 2,    // 雨
    Storm = 3    // 风暴
}

// 地表模式枚举  
[JsonConverter(typeof(JsonStringEnumConverter<LandMode>))]  // 序列化为字符串
public enum LandMode {  // 地块模式枚举：抬高/降低/压平/平滑/还原
    /// <summary>
    /// Raise is 0, so an unset LandMode acts as Raise.
    /// </summary>
    Raise = 0,    // 抬高
    Lower = 1,    // 降低
    Level = 2,    // 压平
    Smooth = 3,   // 平滑
    Restore = 4   // 还原（地形编辑模式）
}

// 建造零件类型枚举  
[JsonConverter(typeof(JsonStringEnumConverter<Piece>))]  // 序列化为字符串
public enum Piece {  // 零件枚举：地板/墙/门/围栏等建造部件
    /// <summary>
    /// Piece is written by name, so renaming a member breaks JSON holding the old name, and reading
    /// an unknown name throws. The converter still accepts plain numbers on read, so the explicit
    /// values should stay fixed too.
    /// </summary>
    Floor = 0,           // 地板
    Wall = 1,            // 墙
    Doorway = 2,         // 门洞
    Fence = 3,           // 围栏
    Pillar = 4,          // 柱子
    StoneFloor = 5,      // 石地板
    StoneWall = 6,       // 石墙
    Campfire = 7,        // 营火
    Chest = 8,           // 箱子
    Claim = 9,           // 领地
    StoneDoorway = 10,   // 石门洞
    StoneFence = 11,     // 石围栏
    StonePillar = 12,    // 石柱
    LowWall = 13,        // 矮墙
    StoneLowWall = 14,   // 石矮墙
    Window = 15,         // 窗户
    StoneWindow = 16,    // 石窗
    Door = 17,           // 门
    StoneDoor = 18,      // 石门
    Gate = 19,           // 大门
    StoneGate = 20,      // 石大门
    Stairs = 21,         // 楼梯
    StoneStairs = 22,    // 石楼梯
    Roof = 23,           // 屋顶
    StoneRoof = 24,      // 石屋顶
    RoofCorner = 25,     // 屋顶角
    StoneRoofCorner = 26, // 石屋顶角
    RoofInner = 27,      // 屋顶内角
    StoneRoofInner = 28, // 石屋顶内角
    DiagWall = 29,       // 斜墙
    StoneDiagWall = 30,  // 石斜墙
    TriFloor = 31,       // 三角地板
    StoneTriFloor = 32,  // 石三角地板
    Sign = 33,           // 告示牌
    Torch = 34,          // 火把
    Furnace = 35,        // 炉
    Smelter = 36,        // 冶炼厂
    SolarPanel = 37,     // 太阳能板
    Belt = 38,           // 传送带
    Wire = 39,           // 电线
    Ramp = 40,           // 斜坡
    StoneRamp = 41,      // 石斜坡
    LowRamp = 42,        // 低斜坡
    StoneLowRamp = 43,   // 石低斜坡
    FlatRoof = 44,       // 平顶屋顶
    StoneFlatRoof = 45,  // 石平顶屋顶
    TriFlatRoof = 46,    // 三角平顶屋顶
    StoneTriFlatRoof = 47, // 石三角平顶屋顶
    DoubleDoor = 48,     // 双开门
    StoneDoubleDoor = 49, // 石双开门
    Workbench = 50,      // 工作台
    MetalWorkbench = 51, // 金属工作台
    MasterWorkbench = 52, // 大师工作台
    RollerDoor = 53,     // 卷帘门
    StoneRollerDoor = 54, // 石卷帘门
    PictureFrame = 55,    // 画框
    Pipe = 56,            // 管道
    GlassPipe = 57,       // 玻璃管道
    HeavyWire = 58,       // 重型电线
    WaterTank = 59,       // 水箱
    HandPump = 60,        // 手摇泵
    ElectricPump = 61,    // 电力泵
    Sprinkler = 62,       // 洒水器
    Spout = 63,           // 出水口
    Battery = 64,         // 电池
    CropPlot = 65,        // 农田
    Still = 66,           // 蒸馏器
    WaterWheel = 67,      // 水车
    Bed = 68,             // 床
    Foundation = 69,      // 地基
    StoneFoundation = 70  // 石地基
}

// 零件形状类型  
public enum PieceShape {  // 零件形状枚举：地板/墙/门/围栏等
    /// <summary>
    /// PieceShape has no converter either and is written as a number, so changing a value here
    /// changes the stored and sent data.
    /// </summary>
    Floor = 0,
    Wall = 1,
    Doorway = 2,
    Fence = 3,
    Pillar = 4,
    LowWall = 5,
    Window = 6,
    Door = 7,
    Gate = 8,
    Stairs = 9,
    Roof = 10,
    RoofCorner = 11,   // 屋顶角
    RoofInner = 12,    // 屋顶内角
    Diagonal = 13,     // 斜墙
    Triangle = 14,     // 三角零件
    Campfire = 15,
    Chest = 16,
    Claim = 17,
    Sign = 18,         // 告示牌
    Torch = 19,        // 火把
    Furnace = 20,      // 炉
    Smelter = 21,      // 冶炼厂
    Solar = 22,        // 太阳能板
    Belt = 23,         // 传送带
    Wire = 24,         // 电线
    Slope = 25,      // 斜坡
    LowSlope = 26,   // 低斜坡
    DoubleDoor = 27,   // 双开门
    Bench = 28,        // 工作台
    Roller = 29,       // 卷帘门
    Frame = 30,        // 画框
    Pipe = 31,         // 管道
    Tank = 32,         // 水箱
    HandPump = 33,     // 手摇泵
    Pump = 34,         // 电力泵
    Sprinkler = 35,    // 洒水器
    Spout = 36,        // 出水口
    Battery = 37,      // 电池
    Plot = 38,         // 农田
    Still = 39,        // 蒸馏器
    Wheel = 40,        // 水车
    Bed = 41,          // 床
    Foundation = 42    // 地基
}
