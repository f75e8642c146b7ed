// Stand-in for GoogleMobileAds.Api.AdRequest and its Builder (Google Mobile Ads Unity plug-in, v3 API): targeting is accepted and not used, since every request fills.
using System;

namespace GoogleMobileAds.Api
{
    public enum Gender { Male = 1 }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddKeyword(string keyword) { return this; }
            public Builder SetGender(Gender gender) { return this; }
            public Builder SetBirthday(DateTime birthday) { return this; }
            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { return this; }
            public Builder AddExtra(string key, string value) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }
}
