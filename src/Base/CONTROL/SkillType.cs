namespace Base.CONTROL
{
    /// <summary>
    /// Values start at 1, so a default SkillType of 0 matches no member.
    /// </summary>
    public enum SkillType
    {
        MagneticStorm = 1, // 磁力风暴
        ReverseOperation = 2, // 逆反操作
        BulletInvalid = 3, // 子弹无效
        SkillDazzled = 4,//目眩
    }
}
