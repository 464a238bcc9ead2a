/*
 * Describes a member profile for the registration and login events. The profile is built with the
 * nested Builder and serialized through JsonObject under short keys. Enum fields are written as
 * their integer values. Generation and birth time are omitted when unset, while sex and the three
 * strings are always written.
 */
namespace Nex8Tracking
{
    public sealed class Member : Nex8Tracking.Internal.Serialize.JsonObject
    {
        public enum Sex
        {
            /// <summary>
            /// No member is 0, which is the value an unset sex field holds.
            /// </summary>
            Male = 1,
            Female = 2
        };

        public enum Generation
        {
            /// <summary>
            /// Each value is the generation's starting age, for example Thirties = 30.
            /// </summary>
            Tenth = 10,
            Twenties = 20,
            Thirties = 30,
            Forties = 40,
            Fifties = 50,
            Sixties = 60,
            SeventiesOver = 70
        };

        private Member(Builder builder)
        {
            // Always written; a builder whose SetSex was never called writes 0.
            this.Put("sx", (int)builder.Sex);
            // An unset generation is 0 and is left out; for example, Thirties writes "gn": 30.
            if ((int)builder.Generation != 0)
            {
                this.Put("gn", (int)builder.Generation);
            }
            // int.MinValue marks an unset birth time, so the key is omitted in that case.
            if (builder.BirthTime != int.MinValue)
            {
                this.Put("bt", builder.BirthTime);
            }
            // These strings are written even when never set, with an empty value.
            this.Put("oc", builder.Occupation);
            this.Put("pf", builder.Residence);
            this.Put("ac", builder.AccountId);
        }

        public class Builder
        {
            /// <summary>
            /// sex and generation start at their enum defaults of 0, which matches no named member.
            /// </summary>
            private Sex sex;
            private Generation generation;
            private int birthTime = int.MinValue;
            private string occupation = string.Empty;
            private string residence = string.Empty;
            private string accountId = string.Empty;

            public Builder()
            {
            }

            public Builder SetSex(Sex sex)
            {
                this.sex = sex;
                return this;
            }

            public Builder SetGeneration(Generation generation)
            {
                this.generation = generation;
                return this;
            }

            public Builder SetBirthTime(int birthTime)
            {
                this.birthTime = birthTime;
                return this;
            }

            public Builder SetOccupation(string occupation)
            {
                this.occupation = occupation;
                return this;
            }

            public Builder SetResidence(string residence)
            {
                this.residence = residence;
                return this;
            }

            public Builder SetAccountId(string accountId)
            {
                this.accountId = accountId;
                return this;
            }

            public Member Build()
            {
                return new Member(this);
            }

            /// <summary>
            /// Internal read access used only by the Member constructor.
            /// </summary>
            internal Sex Sex { get { return this.sex; } }
            internal Generation Generation { get { return this.generation; } }
            internal int BirthTime { get { return this.birthTime; } }
            internal string Occupation { get { return this.occupation; } }
            internal string Residence { get { return this.residence; } }
            internal string AccountId { get { return this.accountId; } }
        }
    }
}
