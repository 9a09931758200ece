using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public class TransformationRule
    {
        /// <summary>
        /// Input인 Part로 PartList SHEET의 헤더를 따른다.
        /// </summary>
        public Dictionary<string, uint> Inputs { get; set; }

        /// <summary>
        /// Output으로 나오는 part 이름으로 PartList SHEET의 Name을 따른다.
        /// </summary>
        public string Output { get; set; }

        /// <summary>
        /// Output으로 나오는 Part의 개수로, 같은 Part를 Output으로 여러 Rule이 존재 할 수 있다.
        /// </summary>
        public uint OutputCount { get; set; }


        /// <summary>
        /// Rule을 참조한 Part가 완성 될때까지 걸리는시간을 의미하며 Input으로 주어지는 Part들이 Makeable해진 시점으로부터 걸리는 시간을 뜻한다. 
        /// </summary>
        public double ProcessDay { get; set; }

        /// <summary>
        /// 기본 생성자
        /// </summary>
        public TransformationRule()
        {
            // Inputs and Output stay null until they are set.
            ProcessDay = 0;
        }

        /// <summary>
        ///  복사 생성자
        /// </summary>
        /// <param name="other"></param>
        public TransformationRule(TransformationRule other)
        {
            // Keeps the input part names but resets every count to 0. other.Inputs must be
            // non-null, so copying a rule built with the default constructor throws.
            Inputs = new Dictionary<string, uint>();
            foreach (var input in other.Inputs)
            {
                Inputs.Add(input.Key, 0);
            }
            Output = other.Output;
            OutputCount = other.OutputCount;
            ProcessDay = other.ProcessDay;
        }
    }
}
