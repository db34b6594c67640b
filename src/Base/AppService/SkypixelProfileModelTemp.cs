namespace Base.AppService
{
    /// <summary>
    /// The profile fields sent to the account service when the user edits the profile; a null
    /// field is left unchanged.
    /// </summary>
    public class SkypixelProfileModelTemp
    {
        public string user_id;
        public string avatar;
        public string nick_name;
        public string birthday;
        public string signature;
        public string region;
        public string country_code;
        public string gender;

        public SkypixelProfileModelTemp(string user_id, string avatar, string nick_name, string birthday, string signature, string region)
        {
            this.user_id = user_id;
            this.avatar = avatar;
            this.nick_name = nick_name;
            this.birthday = birthday;
            this.signature = signature;
            this.region = region;
        }
    }
}
