/*
 * Supplies a fixed two-level phone directory built entirely from literals: a list of eleven
 * groups, and for each group ID a list of named entries that carry both a display number and a
 * dial string. Nothing is cached or shared, and every call to either GetEmergencyCall overload
 * builds new objects, so a caller may change what it gets without affecting later calls.
 * GetGroupName reuses the group list to turn an ID into its name. The two levels are linked only
 * by matching GroupID values and by CountDetail, which is typed by hand, so adding or removing an
 * entry means editing both places.
 */
using System.Collections.Generic;

namespace CustomerApp.Model
{
    /// <summary>
    /// Holds no fields or instance state, and all three members are static, so callers use it
    /// through the type name and never need an instance.
    /// </summary>
    public class EmergencyCallDetailModel
    {
        /// <summary>
        /// Returns the eleven groups with GroupID 1 to 11 in ascending order, which is also the
        /// order callers receive them in. CountDetail is a literal, not computed; each value
        /// currently equals the number of entries the GetEmergencyCall(int) overload returns for
        /// the same ID (for example, 18 for group 4), and nothing checks that they stay equal.
        /// </summary>
        public static List<MainEmergencyCallModel> GetEmergencyCall()
        {
            // A new list is allocated on every call, so GetGroupName and any other caller pay for
            // rebuilding all eleven objects each time.
            List<MainEmergencyCallModel> list = new List<MainEmergencyCallModel>();
            // GroupID values here must match the case labels in the GetEmergencyCall(int) switch;
            // an ID listed here without a case gets an empty entry list.
            list.Add(new MainEmergencyCallModel { GroupID = 1, GroupName = "แจ้งเหตุฉุกเฉิน กู้ชีพ-กู้ภัย", CountDetail = 7 });
            list.Add(new MainEmergencyCallModel { GroupID = 2, GroupName = "แจ้งเหตุด่วน-เหตุร้าย", CountDetail = 11 });
            list.Add(new MainEmergencyCallModel { GroupID = 3, GroupName = "บริการทางการแพทย์", CountDetail = 9 });
            list.Add(new MainEmergencyCallModel { GroupID = 4, GroupName = "การเดินทาง คมนาคม-ขนส่ง", CountDetail = 18 });
            list.Add(new MainEmergencyCallModel { GroupID = 5, GroupName = "สายการบิน", CountDetail = 7 });
            list.Add(new MainEmergencyCallModel { GroupID = 6, GroupName = "การไฟฟ้า และการประปา", CountDetail = 5 });
            list.Add(new MainEmergencyCallModel { GroupID = 7, GroupName = "สถาบันการเงิน", CountDetail = 15 });
            list.Add(new MainEmergencyCallModel { GroupID = 8, GroupName = "Call Center ค่ายโทรศัพท์", CountDetail = 4 });
            list.Add(new MainEmergencyCallModel { GroupID = 9, GroupName = "แจ้งเหตุหรือสอบถามเรื่องอื่น ๆ", CountDetail = 9 });
            list.Add(new MainEmergencyCallModel { GroupID = 10, GroupName = "ค้นหาเบอร์โทรศัพท์", CountDetail = 3 });
            // Group 11 has the largest CountDetail, 27, which matches the 27 entries added in case
            // 11 below.
            list.Add(new MainEmergencyCallModel { GroupID = 11, GroupName = "หน่วยงานราชการ", CountDetail = 27 });
            return list;
        }

        /// <summary>
        /// Looks up a group's name with a linear scan over a freshly built group list. An ID
        /// outside 1 to 11, such as 0 or 12, matches nothing, and the method returns the empty
        /// string it started with, never null.
        /// </summary>
        public static string GetGroupName(int GroupID)
        {
            // The list is rebuilt on every lookup, so the cost is eleven allocations plus at most
            // eleven comparisons per call.
            var list = GetEmergencyCall();
            // This initial value is the result for an unknown ID, because nothing overwrites it
            // unless a match is found.
            string groupName = "";

            // The scan goes in list order, so if two groups ever shared an ID, the earlier one
            // would win.
            foreach (var item in list)
            {
                // The comparison is a plain integer equality on the GroupID parameter, which
                // shadows no field because the class has none.
                if (item.GroupID == GroupID)
                {
                    groupName = item.GroupName;
                    // Stops at the first hit. IDs are currently unique, so the break only saves
                    // the remaining comparisons.
                    break;
                }
            }
            return groupName;
        }

        /// <summary>
        /// Overload of the parameterless GetEmergencyCall, chosen by the int argument; it returns
        /// the entries of one group in the order they are added. The switch has no default branch,
        /// so any ID without a case, including 0, negative values, or 12, returns an empty list
        /// rather than null or an exception.
        /// </summary>
        public static List<SubEmergencyCallModel> GetEmergencyCall(int GroupID)
        {
            // Allocated before the switch so that the unmatched path still returns a usable empty
            // list.
            List<SubEmergencyCallModel> list = new List<SubEmergencyCallModel>();
            // Each case only appends and then breaks, so exactly one group's entries, or none, end
            // up in the list.
            switch (GroupID)
            {
                // Each entry repeats its group's number in its own GroupID field; keep it equal to
                // the case label when copying entries between cases.
                case 1:
                    // EmergencyCallID restarts at 1 in every case, so it identifies an entry only
                    // together with GroupID. For short codes, EmergencyCallNumber and PhoneCall
                    // hold the same digits.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 1, EmergencyCallName = "แจ้งคนหาย", EmergencyCallNumber = "1300", PhoneCall = "1300" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 1, EmergencyCallName = "ศูนย์ปลอดภัยคมนาคม", EmergencyCallNumber = "1356", PhoneCall = "1356" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 1, EmergencyCallName = "สถาบันการแพทย์ฉุกเฉินแห่งชาติ", EmergencyCallNumber = "1669", PhoneCall = "1669" });
                    // The same number and name appear again in group 11 under a different
                    // EmergencyCallID, so entries are not unique across groups by number or by
                    // name.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 1, EmergencyCallName = "ศูนย์เตือนภัยพิบัติแห่งชาติ", EmergencyCallNumber = "192", PhoneCall = "192" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 1, EmergencyCallName = "ศูนย์เอราวัณ สำนักการแพทย์ กรุงเทพมหานคร", EmergencyCallNumber = "1646", PhoneCall = "1646" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 6, GroupID = 1, EmergencyCallName = "หน่วยแพทย์กู้ชีวิต วชิรพยาบาล", EmergencyCallNumber = "1554", PhoneCall = "1554" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 7, GroupID = 1, EmergencyCallName = "ศูนย์ร้องทุกข์กรุงเทพมหานคร", EmergencyCallNumber = "1555", PhoneCall = "1555" });
                    break;
                // Group 2 has 11 entries, matching its CountDetail of 11.
                case 2:
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 2, EmergencyCallName = "เหตุด่วน-เหตุร้ายทุกชนิด", EmergencyCallNumber = "191", PhoneCall = "191" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 2, EmergencyCallName = "อัคคีภัย สัตว์เข้าบ้าน", EmergencyCallNumber = "199", PhoneCall = "199" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 2, EmergencyCallName = "ตำรวจท่องเที่ยว", EmergencyCallNumber = "1155", PhoneCall = "1155" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 2, EmergencyCallName = "กองปราบปราม", EmergencyCallNumber = "1195", PhoneCall = "1195" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 2, EmergencyCallName = "อุบัติเหตุทางน้ำ", EmergencyCallNumber = "1196", PhoneCall = "1196" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 6, GroupID = 2, EmergencyCallName = "สายด่วนกรมเจ้าท่า", EmergencyCallNumber = "1199", PhoneCall = "1199" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 7, GroupID = 2, EmergencyCallName = "กรมควบคุมมลพิษ", EmergencyCallNumber = "1650", PhoneCall = "1650" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 8, GroupID = 2, EmergencyCallName = "กรมป้องกันและบรรเทาสาธารณภัย", EmergencyCallNumber = "1784", PhoneCall = "1784" });
                    // Here the display string keeps dashes while PhoneCall keeps only the digits:
                    // a display value of four dash-separated groups, ten characters long,
                    // collapses to nine digits in PhoneCall.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 9, GroupID = 2, EmergencyCallName = "กองอำนวยการรักษาความมั่นคงภายในราชอาณาจักร", EmergencyCallNumber = "0-2241-2051", PhoneCall = "022412051" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 10, GroupID = 2, EmergencyCallName = "ศูนย์ปราบปรามการโจรกรรมรถยนต์ รถจักรยานยนต์", EmergencyCallNumber = "1192", PhoneCall = "1192" });
                    // When EmergencyCallNumber lists two numbers separated by a comma, PhoneCall
                    // holds only the first one with its dashes removed, so the second number can
                    // be shown but is not the dial string.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 11, GroupID = 2, EmergencyCallName = "ศูนย์สนับสนุนการปฏิบัติการฉุกเฉินสารเคมี", EmergencyCallNumber = "0-2298-2387, 08-6130-2386", PhoneCall = "022982387" });
                    break;
                // Group 3 has 9 entries, matching its CountDetail of 9.
                case 3:
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 3, EmergencyCallName = "Northwind Assistance Line ผู้ช่วยส่วนบุคคล", EmergencyCallNumber = "02-000-0000", PhoneCall = "020000000" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 3, EmergencyCallName = "สายด่วนยาเสพติด กรมการแพทย์", EmergencyCallNumber = "1165", PhoneCall = "1165" });
                    // This number and name appear again as entry 9 of group 11.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 3, EmergencyCallName = "สำนักงานหลักประกันสุขภาพแห่งชาติ", EmergencyCallNumber = "1330", PhoneCall = "1330" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 3, EmergencyCallName = "ศูนย์พิษวิทยา โรงพยาบาลรามาธิบดี", EmergencyCallNumber = "1367", PhoneCall = "1367" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 3, EmergencyCallName = "สายด่วนองค์การอาหารและยา", EmergencyCallNumber = "1556", PhoneCall = "1556" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 6, GroupID = 3, EmergencyCallName = "สำนักงานอาสากาชาด สภากาชาดไทย", EmergencyCallNumber = "1665", PhoneCall = "1665" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 7, GroupID = 3, EmergencyCallName = "สายด่วนศูนย์รับบริจาคอวัยวะ สภากาชาดไทย", EmergencyCallNumber = "1666", PhoneCall = "1666" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 8, GroupID = 3, EmergencyCallName = "สายด่วนกรมสุขภาพจิต", EmergencyCallNumber = "1323", PhoneCall = "1323" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 9, GroupID = 3, EmergencyCallName = "สายด่วนมะเร็ง สถาบันมะเร็งแห่งชาติ กรมการแพทย์", EmergencyCallNumber = "1668", PhoneCall = "1668" });
                    break;
                // Group 4 is the largest transport group, with 18 entries matching its CountDetail
                // of 18.
                case 4:
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 4, EmergencyCallName = "ตำรวจทางหลวง", EmergencyCallNumber = "1193", PhoneCall = "1193" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 4, EmergencyCallName = "ศูนย์ควบคุมและสั่งการจราจร", EmergencyCallNumber = "1197", PhoneCall = "1197" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 4, EmergencyCallName = "กรมเจ้าท่า", EmergencyCallNumber = "1199", PhoneCall = "1199" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 4, EmergencyCallName = "องค์การขนส่งมวลชนกรุงเทพ (ขสมก.)", EmergencyCallNumber = "1384", PhoneCall = "1384" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 4, EmergencyCallName = "บริษัท ขนส่ง จำกัด", EmergencyCallNumber = "1490", PhoneCall = "1490" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 6, GroupID = 4, EmergencyCallName = "ศูนย์ควบคุมระบบการจราจรบนทางด่วน", EmergencyCallNumber = "1543", PhoneCall = "1543" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 7, GroupID = 4, EmergencyCallName = "กรมการขนส่งทางบก", EmergencyCallNumber = "1584", PhoneCall = "1584" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 8, GroupID = 4, EmergencyCallName = "ศูนย์บริการประชาชนสายด่วนกรมทางหลวง", EmergencyCallNumber = "1586", PhoneCall = "1586" });
                    // Entry 16 in this same group has an identical EmergencyCallName but a
                    // different number, so name alone cannot key an entry even within one group.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 9, GroupID = 4, EmergencyCallName = "การรถไฟแห่งประเทศไทย", EmergencyCallNumber = "1690", PhoneCall = "1690" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 10, GroupID = 4, EmergencyCallName = "สหกรณ์แท็กซี่สยาม", EmergencyCallNumber = "1661", PhoneCall = "1661" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 11, GroupID = 4, EmergencyCallName = "TAXI-RADIO", EmergencyCallNumber = "1681", PhoneCall = "1681" });
                    // The display text appends an extension after a Thai word, while PhoneCall
                    // puts it after a comma following the nine main digits, so PhoneCall is not
                    // always digits only.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 12, GroupID = 4, EmergencyCallName = "บริษัท รถไฟฟ้า ร.ฟ.ท. จำกัด", EmergencyCallNumber = "0-2131-5700 ต่อ 1301", PhoneCall = "021315700,1301" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 13, GroupID = 4, EmergencyCallName = "ท่าอากาศยานสุวรรณภูมิ", EmergencyCallNumber = "0-2132-9950", PhoneCall = "021329950" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 14, GroupID = 4, EmergencyCallName = "การท่าเรือแห่งประเทศไทย", EmergencyCallNumber = "02-269-3000, 0-2269-3199", PhoneCall = "022693000" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 15, GroupID = 4, EmergencyCallName = "กรมการบินพลเรือน", EmergencyCallNumber = "0-2286-0506, 0-2286-0594", PhoneCall = "022860506" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 16, GroupID = 4, EmergencyCallName = "การรถไฟแห่งประเทศไทย", EmergencyCallNumber = "0-2537-9198", PhoneCall = "025379198" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 17, GroupID = 4, EmergencyCallName = "การรถไฟฟ้าขนส่งมวลชนแห่งประเทศไทย", EmergencyCallNumber = "0-2938-3666", PhoneCall = "029383666" });
                    // The display value ends with a range suffix on the last group of digits;
                    // PhoneCall keeps only the first number of that range as nine digits.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 18, GroupID = 4, EmergencyCallName = "บริษัท วิทยุการบินแห่งประเทศไทย จำกัด", EmergencyCallNumber = "02-287-3531-41", PhoneCall = "022873531" });
                    break;
                // Group 5 has 7 entries, matching its CountDetail of 7, and mixes nine-digit
                // numbers with four-digit short codes.
                case 5:
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 5, EmergencyCallName = "ศูนย์ข้อมูลข่าวสาร การบินไทย", EmergencyCallNumber = "0-2545-3321", PhoneCall = "025453321" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 5, EmergencyCallName = "สำรองที่นั่ง การบินไทย (สำนักงานสีลม)", EmergencyCallNumber = "0-2288-7000", PhoneCall = "022887000" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 5, EmergencyCallName = "สำรองที่นั่ง การบินไทย (สำนักงานหลานหลวง-ในประเทศ)", EmergencyCallNumber = "0-2356-1111", PhoneCall = "023561111" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 5, EmergencyCallName = "สำรองที่นั่ง การบินไทย (สำนักงานวิภาวดีฯ-ต่างประเทศ)", EmergencyCallNumber = "0-2545-3691", PhoneCall = "025453691" });
                    // This EmergencyCallName ends with a trailing space, which is part of the
                    // stored string and is not trimmed anywhere in this class.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 5, EmergencyCallName = "สายการบินนกแอร์ จำกัด ", EmergencyCallNumber = "1318", PhoneCall = "1318" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 6, GroupID = 5, EmergencyCallName = "โอเรียนท์ ไทย แอร์ไลน์ จำกัด", EmergencyCallNumber = "1126", PhoneCall = "1126" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 7, GroupID = 5, EmergencyCallName = "บางกอก แอร์เวย์ จำกัด", EmergencyCallNumber = "1771", PhoneCall = "1771" });
                    break;
                // Group 6 has 5 entries, matching its CountDetail of 5.
                case 6:
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 6, EmergencyCallName = "การไฟฟ้าส่วนภูมิภาค", EmergencyCallNumber = "1129", PhoneCall = "1129" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 6, EmergencyCallName = "การไฟฟ้านครหลวง", EmergencyCallNumber = "1130", PhoneCall = "1130" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 6, EmergencyCallName = "การประปานครหลวง", EmergencyCallNumber = "1125", PhoneCall = "1125" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 6, EmergencyCallName = "การประปาส่วนภูมิภาค", EmergencyCallNumber = "1662", PhoneCall = "1662" });
                    // The same number appears again as entry 14 of group 11 under a different
                    // name.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 6, EmergencyCallName = "ชลประทานบริการประชาชน", EmergencyCallNumber = "1460", PhoneCall = "1460" });
                    break;
                // Group 7 has 15 entries, matching its CountDetail of 15.
                case 7:
                    // This number appears again as entry 3 of group 10 with a different name, so a
                    // number-based lookup across groups can return more than one entry.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 7, EmergencyCallName = "สอบถามข้อมูลอายัดบัตร ATM - บัตรเครดิต", EmergencyCallNumber = "1188", PhoneCall = "1188" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 7, EmergencyCallName = "ธนาคารออมสิน", EmergencyCallNumber = "1115", PhoneCall = "1115" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 7, EmergencyCallName = "ธนาคารพัฒนาวิสาหกิจขนาดกลางและขนาดย่อมแห่งประเทศไทย", EmergencyCallNumber = "1357", PhoneCall = "1357" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 7, EmergencyCallName = "ธนาคารกรุงเทพ", EmergencyCallNumber = "1333", PhoneCall = "1333" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 7, EmergencyCallName = "ธนาคารกรุงไทย", EmergencyCallNumber = "1551", PhoneCall = "1551" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 6, GroupID = 7, EmergencyCallName = "ธนาคารกรุงศรีอยุธยา", EmergencyCallNumber = "1572", PhoneCall = "1572" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 7, GroupID = 7, EmergencyCallName = "ธนาคารทหารไทย", EmergencyCallNumber = "1558", PhoneCall = "1558" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 8, GroupID = 7, EmergencyCallName = "ธนาคารซิตี้แบงก์", EmergencyCallNumber = "1588", PhoneCall = "1588" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 9, GroupID = 7, EmergencyCallName = "ธนาคารสแตนดาร์ด ชาร์เตอร์ด (ไทย)", EmergencyCallNumber = "1595", PhoneCall = "1595" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 10, GroupID = 7, EmergencyCallName = "ธนาคารธนชาต", EmergencyCallNumber = "1770", PhoneCall = "1770" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 11, GroupID = 7, EmergencyCallName = "ธนาคารซีไอเอ็มบีไทย", EmergencyCallNumber = "0-2626-7777", PhoneCall = "026267777" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 12, GroupID = 7, EmergencyCallName = "ธนาคารไทยพาณิชย์", EmergencyCallNumber = "0-2777-7777", PhoneCall = "027777777" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 13, GroupID = 7, EmergencyCallName = "ธนาคารอาคารสงเคราะห์", EmergencyCallNumber = "0-2645-9000", PhoneCall = "026459000" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 14, GroupID = 7, EmergencyCallName = "ธนาคารยูโอบี", EmergencyCallNumber = "0-2285-1555", PhoneCall = "022851555" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 15, GroupID = 7, EmergencyCallName = "ธนาคารนครหลวงไทย", EmergencyCallNumber = "0-2828-8000", PhoneCall = "028288000" });
                    break;
                // Group 8 has 4 entries, matching its CountDetail of 4.
                case 8:
                    // EmergencyCallNumber shows a short code followed by a longer number;
                    // PhoneCall keeps only the short code, so the first number listed is the one
                    // used as the dial string.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 8, EmergencyCallName = "เอไอเอส", EmergencyCallNumber = "1175, 0-2271-9263", PhoneCall = "1175" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 8, EmergencyCallName = "ทรู", EmergencyCallNumber = "1331, 0-2202-7267", PhoneCall = "1331" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 8, EmergencyCallName = "ดีแทค", EmergencyCallNumber = "1678, 0-2900-8088", PhoneCall = "1678" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 8, EmergencyCallName = "ทีโอที", EmergencyCallNumber = "1100", PhoneCall = "1100" });
                    break;
                // Group 9 has 9 entries, matching its CountDetail of 9.
                case 9:
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 9, EmergencyCallName = "สอบถามเวลามาตรฐานประเทศไทย", EmergencyCallNumber = "181", PhoneCall = "181" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 9, EmergencyCallName = "บริษัท ไปรษณีย์ไทย จำกัด", EmergencyCallNumber = "1545", PhoneCall = "1545" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 9, EmergencyCallName = "สถานีวิทยุ จส.100", EmergencyCallNumber = "1137", PhoneCall = "1137" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 9, EmergencyCallName = "สถานีวิทยุ สวพ.91", EmergencyCallNumber = "1644", PhoneCall = "1644" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 9, EmergencyCallName = "สถานีวิทยุร่วมด้วยช่วยกัน", EmergencyCallNumber = "1677", PhoneCall = "1677" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 6, GroupID = 9, EmergencyCallName = "สมาคมเสริมสร้างครอบครัว", EmergencyCallNumber = "1761", PhoneCall = "1761" });
                    // The same number is also entry 10 of group 2 under a different name.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 7, GroupID = 9, EmergencyCallName = "ศูนย์พิทักษ์เด็ก เยาวชนและสตรี", EmergencyCallNumber = "1192", PhoneCall = "1192" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 8, GroupID = 9, EmergencyCallName = "ศูนย์รับแจ้งการเงินนอกระบบ", EmergencyCallNumber = "1359", PhoneCall = "1359" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 9, GroupID = 9, EmergencyCallName = "สายด่วนเมาไม่ขับ", EmergencyCallNumber = "1717", PhoneCall = "1717" });
                    break;
                // Group 10 is the smallest group, with 3 entries matching its CountDetail of 3.
                case 10:
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 10, EmergencyCallName = "บริการสอบถามข้อมูลโทรศัพท์ BUG", EmergencyCallNumber = "1113", PhoneCall = "1113" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 10, EmergencyCallName = "บริการค้นหาเบอร์โทรศัพท์ TOT", EmergencyCallNumber = "1133", PhoneCall = "1133" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 10, EmergencyCallName = "บริการค้นหาเบอร์โทรศัพท์สมุดหน้าเหลือง", EmergencyCallNumber = "1188", PhoneCall = "1188" });
                    break;
                // Group 11 has 27 entries, matching its CountDetail of 27; several of its numbers
                // also appear in groups 1, 3 and 6.
                case 11:
                    // This repeats entry 4 of group 1 exactly in name and number, but with GroupID
                    // 11 and EmergencyCallID 1.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 1, GroupID = 11, EmergencyCallName = "ศูนย์เตือนภัยพิบัติแห่งชาติ", EmergencyCallNumber = "192", PhoneCall = "192" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 2, GroupID = 11, EmergencyCallName = "ศูนย์รับเรื่องราวร้องทุกข์ของรัฐบาล", EmergencyCallNumber = "1111", PhoneCall = "1111" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 3, GroupID = 11, EmergencyCallName = "สำนักงานเลขาธิการวุฒิสภา", EmergencyCallNumber = "1102", PhoneCall = "1102" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 4, GroupID = 11, EmergencyCallName = "กรมศุลกากร", EmergencyCallNumber = "1164", PhoneCall = "1164" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 5, GroupID = 11, EmergencyCallName = "สำนักงานคณะกรรมการคุ้มครองผู้บริโภค", EmergencyCallNumber = "1166", PhoneCall = "1166" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 6, GroupID = 11, EmergencyCallName = "สำนักงานคณะกรรมการการเลือกตั้ง", EmergencyCallNumber = "1171", PhoneCall = "1171" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 7, GroupID = 11, EmergencyCallName = "ศูนย์บริการข่าวอากาศ กรมอุตุนิยมวิทยา", EmergencyCallNumber = "1182", PhoneCall = "1182" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 8, GroupID = 11, EmergencyCallName = "สายด่วนประกันภัย", EmergencyCallNumber = "1186", PhoneCall = "1186" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 9, GroupID = 11, EmergencyCallName = "สำนักงานหลักประกันสุขภาพแห่งชาติ", EmergencyCallNumber = "1330", PhoneCall = "1330" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 10, GroupID = 11, EmergencyCallName = "กรมอุทยานแห่งชาติ สัตว์ป่า และพันธุ์พืช", EmergencyCallNumber = "1362", PhoneCall = "1362" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 11, GroupID = 11, EmergencyCallName = "สายด่วนศาลปกครอง", EmergencyCallNumber = "1355", PhoneCall = "1355" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 12, GroupID = 11, EmergencyCallName = "สถาบันพัฒนาข้าราชการพลเรือน", EmergencyCallNumber = "1361", PhoneCall = "1361" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 13, GroupID = 11, EmergencyCallName = "กรมการค้าต่างประเทศ", EmergencyCallNumber = "1385", PhoneCall = "1385" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 14, GroupID = 11, EmergencyCallName = "กรมชลประทาน", EmergencyCallNumber = "1460", PhoneCall = "1460" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 15, GroupID = 11, EmergencyCallName = "สำนักงานประกันสังคม", EmergencyCallNumber = "1506", PhoneCall = "1506" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 16, GroupID = 11, EmergencyCallName = "กรมการปกครอง สำนักทะเบียนราษฎร์", EmergencyCallNumber = "1548", PhoneCall = "1548" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 17, GroupID = 11, EmergencyCallName = "ศูนย์ดำรงธรรม กระทรวงมหาดไทย", EmergencyCallNumber = "1567", PhoneCall = "1567" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 18, GroupID = 11, EmergencyCallName = "กระทรวงศึกษาธิการ", EmergencyCallNumber = "1579", PhoneCall = "1579" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 19, GroupID = 11, EmergencyCallName = "กระทรวงพลังงาน", EmergencyCallNumber = "1649", PhoneCall = "1649" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 20, GroupID = 11, EmergencyCallName = "การท่องเที่ยวแห่งประเทศไทย", EmergencyCallNumber = "1672", PhoneCall = "1672" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 21, GroupID = 11, EmergencyCallName = "ผู้ตรวจการแผ่นดินรัฐสภา", EmergencyCallNumber = "1676", PhoneCall = "1676" });
                    // Entries in this case are not sorted by number; this one comes before entry
                    // 23, whose number is lower, so the order callers get is the order of these
                    // Add calls.
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 22, GroupID = 11, EmergencyCallName = "กรมสวัสดิการและคุ้มครองแรงงาน กระทรวงแรงงาน", EmergencyCallNumber = "1694", PhoneCall = "1694" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 23, GroupID = 11, EmergencyCallName = "กระทรวงการคลัง", EmergencyCallNumber = "1689", PhoneCall = "1689" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 24, GroupID = 11, EmergencyCallName = "กรมพัฒนาฝีมือแรงงาน กรมการจัดหางาน", EmergencyCallNumber = "1695", PhoneCall = "1695" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 25, GroupID = 11, EmergencyCallName = "กรมสรรพสามิต", EmergencyCallNumber = "1713", PhoneCall = "1713" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 26, GroupID = 11, EmergencyCallName = "กระทรวงวัฒนธรรม", EmergencyCallNumber = "1765", PhoneCall = "1765" });
                    list.Add(new SubEmergencyCallModel { EmergencyCallID = 27, GroupID = 11, EmergencyCallName = "กรมพัฒนาธุรกิจการค้า", EmergencyCallNumber = "1767", PhoneCall = "1767" });
                    // The last case ends with a break like the others; any case added later needs
                    // its own break, or C# will refuse to compile the switch.
                    break;
            }
            // The result is the empty list for an unmatched ID, so callers can bind or loop over
            // it without a null check.
            return list;
        }
    }
}
